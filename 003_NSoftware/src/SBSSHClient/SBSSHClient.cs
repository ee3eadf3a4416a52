using System;
using SBBaseClasses;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBStringList;

namespace SBSSHClient
{
	/// <summary>Client error codes passed to OnError.</summary>
	public enum TSBSSHClientError
	{
		sscConnectionClosedBySever = 1,
		sscProtocolVersionNotSupported = 2,
		sscInvalidPacket = 6,
		sscUnsupportedCipher = 7,
		sscAuthTypeNotSupported = 8,
		sscInvalidRSAChallenge = 9,
		sscHostKeyNotVerifiable = 109
	}

	/// <summary>The protocol versions a client accepts (bit set).</summary>
	public enum TSBSSHProtocolVersion
	{
		SSH_PROTOVERS_1 = 1,
		SSH_PROTOVERS_2 = 2
	}

	/// <summary>SSH-1 message numbers (protocol 1.5).</summary>
	public enum TSSH1MessageType
	{
		SSH_MSG_DISCONNECT = 1,
		SSH_SMSG_PUBLIC_KEY = 2,
		SSH_CMSG_SESSION_KEY = 3,
		SSH_CMSG_USER = 4,
		SSH_CMSG_AUTH_RHOSTS = 5,
		SSH_CMSG_AUTH_RSA = 6,
		SSH_SMSG_AUTH_RSA_CHALLENGE = 7,
		SSH_CMSG_AUTH_RSA_RESPONSE = 8,
		SSH_CMSG_AUTH_PASSWORD = 9,
		SSH_CMSG_REQUEST_PTY = 10,
		SSH_CMSG_WINDOW_SIZE = 11,
		SSH_CMSG_EXEC_SHELL = 12,
		SSH_CMSG_EXEC_CMD = 13,
		SSH_SMSG_SUCCESS = 14,
		SSH_SMSG_FAILURE = 15,
		SSH_CMSG_STDIN_DATA = 16,
		SSH_SMSG_STDOUT_DATA = 17,
		SSH_SMSG_STDERR_DATA = 18,
		SSH_CMSG_EOF = 19,
		SSH_SMSG_EXITSTATUS = 20,
		SSH_MSG_CHANNEL_OPEN_CONFIRMATION = 21,
		SSH_MSG_CHANNEL_OPEN_FAILURE = 22,
		SSH_MSG_CHANNEL_DATA = 23,
		SSH_MSG_CHANNEL_CLOSE = 24,
		SSH_MSG_CHANNEL_CLOSE_CONFIRMATION = 25,
		SSH_SMSG_X11_OPEN = 27,
		SSH_CMSG_PORT_FORWARD_REQUEST = 28,
		SSH_MSG_PORT_OPEN = 29,
		SSH_CMSG_AGENT_REQUEST_FORWARDING = 30,
		SSH_SMSG_AGENT_OPEN = 31,
		SSH_MSG_IGNORE = 32,
		SSH_CMSG_EXIT_CONFIRMATION = 33,
		SSH_CMSG_X11_REQUEST_FORWARDING = 34,
		SSH_CMSG_AUTH_RHOSTS_RSA = 35,
		SSH_MSG_DEBUG = 36,
		SSH_CMSG_REQUEST_COMPRESSION = 37,
		SSH_CMSG_AUTH_TIS = 39
	}

	/// <summary>The SSH-1 packet types the client sends (same numbers as TSSH1MessageType).</summary>
	public enum TSSH1TransportPacketType
	{
		sshpDisconnect = 1,
		sshpSessionKey = 3,
		sshpUser = 4,
		sshpAuthRhosts = 5,
		sshpAuthRSA = 6,
		sshpAuthRSAResponse = 8,
		sshpAuthPassword = 9,
		sshpRequestPty = 10,
		sshpWindowSize = 11,
		sshpExecShell = 12,
		sshpExecCmd = 13,
		sshpStdinData = 16,
		sshpEOF = 19,
		sshpChannelOpenConfirmation = 21,
		sshpChannelOpenFailure = 22,
		sshpChannelData = 23,
		sshpChannelClose = 24,
		sshpChannelCloseConfirmation = 25,
		sshpPortForwardRequest = 28,
		sshpPortOpen = 29,
		sshpAgentRequestForwarding = 30,
		sshpExitConfirmation = 33,
		sshpX11RequestForwarding = 34,
		sshpAuthRhostsRSA = 35,
		sshpRequestCompression = 37,
		sshpAuthTIS = 39
	}

	/// <summary>SSH-1 authentication methods.</summary>
	public enum TSBSSH1Auth
	{
		SSH_AUTH_RHOSTS = 1,
		SSH_AUTH_RSA = 2,
		SSH_AUTH_PASSWORD = 3,
		SSH_AUTH_RHOSTS_RSA = 4,
		SSH_AUTH_TIS = 5
	}

	/// <summary>The kind of session a channel carries (its internal type).</summary>
	public enum TSBSSHSessionType
	{
		sstNone = 0,
		sstShell = 1,
		sstCommand = 2,
		sstSubsystem = 3
	}

	/// <summary>Tunnel error codes passed to the tunnel's OnError.</summary>
	public enum TSBTunnelConnectionError
	{
		tceConnectionRejected = 1
	}

	/// <summary>Key algorithm numbers of TElSSHKey.Algorithm the client sets.</summary>
	public enum TSBSSHKeyAlgorithm
	{
		ssaRSA = 0,
		ssaDSS = 1,
		ssaECDSA = 2,
		ssaEdDSA = 3,
		ssaRSA_SSH1 = 4
	}

	public partial class TElSSHClient
	{
		protected internal const int SIZE_OF_INT32 = 4;
		protected internal const int SSH_MSG_IGNORE = SBSSHConstants.__Global.SSH_MSG_IGNORE;
		protected internal const int SSH_MSG_SERVICE_REQUEST = SBSSHConstants.__Global.SSH_MSG_SERVICE_REQUEST;
		protected internal const int SSH_MSG_NEWKEYS = SBSSHConstants.__Global.SSH_MSG_NEWKEYS;
		protected internal const int SSH_MSG_KEX_ECDH_INIT = SBSSHConstants.__Global.SSH_MSG_KEX_ECDH_INIT;
		protected internal const int SSH_MSG_KEXDH_GEX_INIT = SBSSHConstants.__Global.SSH_MSG_KEXDH_GEX_INIT;
		protected internal const int SSH_MSG_KEXRSA_SECRET = SBSSHConstants.__Global.SSH_MSG_KEXRSA_SECRET;
		protected internal const int SSH_MSG_USERAUTH_REQUEST = SBSSHConstants.__Global.SSH_MSG_USERAUTH_REQUEST;

		// transport state of this end
		protected internal bool FKexActive;
		protected internal int FSSH2ClientLastMessage;
		protected internal int[] FSortedKexAlgorithms;
		protected internal int[] FSortedPublicKeyAlgorithms;
		protected internal int[] FSortedEncryptionAlgorithms;
		protected internal int[] FSortedRevEncryptionAlgorithms;
		protected internal int[] FSortedMacAlgorithms;
		protected internal int[] FSortedRevMacAlgorithms;
		protected internal bool FUseCompression;
		protected internal int FDebugLevel;
		protected internal byte[] FRSAKexHostKey;
		protected internal byte[] FRSAKexEncryptedSecret;
		private int FBatchDepth;
		private byte[] FBatchBuffer;
		private int FBatchSize;
		private int FPacketLength = -1;

		// authentication state
		protected internal int FSSH2LastKeyIndex;
		protected internal int FLastKeyIndex;
		protected internal int FCurrentRSAAuth;
		protected internal uint FLastAuthMask;
		protected internal uint FSSH2EnabledAuthTypes;
		protected internal byte[] FSSH2UserauthServerAlgs;

		// channels and keys
		protected internal TElSSHTunnelList FTunnelList;
		protected internal int FLastTunnelIndex;
		protected internal bool FCloseIfNoActiveTunnels;
		protected internal TElSSHCustomKeyStorage FTrustedKeys;
		protected internal TElSSHKey FServerKey = new TElSSHKey();

		#region algorithm order

		/// <summary>
		/// Whether the cipher with this table index may be negotiated (declared beside the
		/// AuthTypePriorities indexer, whose int key the short key overloads).
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AuthTypePriorities")]
		public bool this[short Index]
		{
			get { return get_EncryptionAlgorithms(Index); }
			set { set_EncryptionAlgorithms(Index, value); }
		}

		/// <summary>Appends the cipher to the preferred order when it is enabled.</summary>
		protected internal void AddPreferredSymCipher(int Alg)
		{
			imj(Alg);
		}

		/// <summary>Disables every cipher, host key, kex and MAC algorithm.</summary>
		protected internal void ClearAlgorithms()
		{
			imo();
		}

		/// <summary>
		/// Builds the offer lists of KEXINIT from the enabled algorithms, highest priority first;
		/// ciphers of equal priority keep the preferred order of ArrangeSymmetricCiphers. Both
		/// directions offer the same lists.
		/// </summary>
		protected internal void SortAlgorithmsByPriority()
		{
			FSortedKexAlgorithms = SortEnabled(FKexAlgorithms, FKexAlgorithmPriorities, SBSSHConstants.__Global.SSH2DefaultKexOrder);
			FSortedPublicKeyAlgorithms = SortEnabled(FPublicKeyAlgorithms, FPublicKeyAlgorithmPriorities, SBSSHConstants.__Global.SSH2DefaultPublicKeyOrder);
			int[] cipherOrder = (FPreferredSymCiphers != null && FPreferredSymCiphers.Length > 0) ? FPreferredSymCiphers : SBSSHConstants.__Global.SSH2DefaultCipherOrder;
			FSortedEncryptionAlgorithms = SortEnabled(FEncryptionAlgorithms, FEncryptionAlgorithmPriorities, cipherOrder);
			FSortedRevEncryptionAlgorithms = (int[])FSortedEncryptionAlgorithms.Clone();
			FSortedMacAlgorithms = SortEnabled(FMACAlgorithms, FMacAlgorithmPriorities, SBSSHConstants.__Global.SSH2DefaultMacOrder);
			FSortedRevMacAlgorithms = (int[])FSortedMacAlgorithms.Clone();
		}

		#endregion

		#region events

		protected internal void DoAuthenticationAttempt(int AuthType, object AuthParam)
		{
			if (FOnAuthenticationAttempt != null)
				FOnAuthenticationAttempt(this, AuthType, AuthParam);
		}

		protected internal void DoAuthenticationFailed(int AuthType)
		{
			if (FOnAuthenticationFailed != null)
				FOnAuthenticationFailed(this, AuthType);
		}

		protected internal void DoAuthenticationStart(int SupportedAuths)
		{
			if (FOnAuthenticationStart != null)
				FOnAuthenticationStart(this, SupportedAuths);
		}

		protected internal void DoTunnelError(TElCustomSSHTunnel Tunnel, int Error, object Data)
		{
			if (Tunnel != null)
				Tunnel.DoError(Error, Data);
		}

		/// <summary>Close the connection when its last channel closes.</summary>
		public bool CloseIfNoActiveTunnels
		{
			get { return FCloseIfNoActiveTunnels; }
			set { FCloseIfNoActiveTunnels = value; }
		}

		protected internal TElSSHTunnelList GetTunnelList()
		{
			return FTunnelList;
		}

		protected internal void SetTunnelList(TElSSHTunnelList Value)
		{
			if (FTunnelList == Value)
				return;
			if (FTunnelList != null && FTunnelList.FSSHClass == this)
				FTunnelList.FSSHClass = null;
			FTunnelList = Value;
			if (FTunnelList != null)
				FTunnelList.FSSHClass = this;
		}

		protected internal void SetTrustedKeys(TElSSHCustomKeyStorage Value)
		{
			FTrustedKeys = Value;
		}

		#endregion

		#region packet batches

		/// <summary>Collects the packets sent until the matching end into one OnSend call.</summary>
		protected internal void SSH2BeginPacketBatch()
		{
			FBatchDepth++;
		}

		protected internal void SSH2EndPacketBatch()
		{
			if (FBatchDepth > 0)
				FBatchDepth--;
			if (FBatchDepth == 0 && FBatchSize > 0)
			{
				byte[] data = SBUtils.__Global.CloneArray(FBatchBuffer, 0, FBatchSize);
				FBatchSize = 0;
				base.DoSend(data, data.Length);
			}
		}

		protected internal void SSH2ResetPacketBatch()
		{
			FBatchDepth = 0;
			FBatchSize = 0;
		}

		protected internal override void DoSend(byte[] Buffer, int Size)
		{
			if (FBatchDepth > 0)
			{
				if (FBatchBuffer == null || FBatchBuffer.Length < FBatchSize + Size)
					Array.Resize(ref FBatchBuffer, Math.Max(FBatchSize + Size, 2 * FBatchSize + 4096));
				Array.Copy(Buffer, 0, FBatchBuffer, FBatchSize, Size);
				FBatchSize += Size;
				return;
			}
			base.DoSend(Buffer, Size);
		}

		#endregion

		#region receiving: identification line and the binary packet protocol (RFC 4253 4.2, 6)

		private int CurrentInBlockSize()
		{
			if (FSSH2State != TSBSSHState.ssEstablished)
				return 8;
			return Math.Max(8, FSSH2Params.EncSCBlockSize);
		}

		private int CurrentInMacSize()
		{
			if (FSSH2State != TSBSSHState.ssEstablished)
				return 0;
			if (IsInboundEncryptionAEAD())
				return 16;
			return SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmSC];
		}

		/// <summary>
		/// Works through the bytes gathered in FInBuffer: the server's identification line first,
		/// then SSH-2 packets. A packet is read in two steps: its first block (or, with AEAD and
		/// encrypt-then-MAC, the plain or separately encrypted length), then the rest with the MAC
		/// or tag; it is decrypted, checked and handed to SSH2ParseOnTransportLayer.
		/// FInBufferNeeded is left at the number of bytes the next step waits for.
		/// </summary>
		protected internal void AnalyseBuffer()
		{
			if (FObfuscateHandshake && FObfuscatePackets && FInBufferIndex > FInBufferDeobfuscatedBytes && FSSH2State != TSBSSHState.ssEstablished)
			{
				DeobfuscateInput(FInBuffer, FInBufferDeobfuscatedBytes, FInBufferIndex - FInBufferDeobfuscatedBytes);
				FInBufferDeobfuscatedBytes = FInBufferIndex;
			}
			if (FClientState != TSSHClientState.csIdentificationLineSent && FClientState != TSSHClientState.csIdentificationLineReceived)
			{
				if (!AnalyseIdentification())
					return;
			}
			while (FActiveOrOpening() && FInBufferNeeded <= 0)
			{
				if (FVersion != 2)
				{
					DoError((int)TSBSSHClientError.sscProtocolVersionNotSupported);
					CloseByError("SSH-1 transport is not supported");
					return;
				}
				if (!AnalysePacketStep())
					return;
			}
		}

		private bool FActiveOrOpening()
		{
			return FClientState != TSSHClientState.csBefore;
		}

		/// <summary>Reads lines until one starts with "SSH-" (RFC 4253 4.2 allows lines before it).</summary>
		private bool AnalyseIdentification()
		{
			int lineEnd = -1;
			for (int i = 0; i < FInBufferIndex; i++)
			{
				if (FInBuffer[i] == 10)
				{
					lineEnd = i;
					break;
				}
			}
			if (lineEnd < 0)
			{
				if (FInBufferIndex >= 8192)
				{
					DoError((int)TSBSSHClientError.sscConnectionClosedBySever);
					CloseByError("Invalid identification string");
					return false;
				}
				FInBufferNeeded = 1;
				return false;
			}
			int len = lineEnd;
			if (len > 0 && FInBuffer[len - 1] == 13)
				len--;
			byte[] line = SBUtils.__Global.CloneArray(FInBuffer, 0, len);
			byte[] newLine = SBUtils.__Global.CloneArray(FInBuffer, len, lineEnd + 1 - len);
			ConsumeInput(lineEnd + 1);
			if (len < 4 || line[0] != (byte)'S' || line[1] != (byte)'S' || line[2] != (byte)'H' || line[3] != (byte)'-')
			{
				// a text line before the identification
				FInBufferNeeded = FInBufferIndex > 0 ? 0 : 1;
				return FInBufferIndex > 0 && AnalyseIdentification();
			}
			FServerNewLine = newLine;
			FLastError = 0;
			ParseServerIdentificationString(line, line.Length);
			if (FLastError != 0 || FVersion == 0)
			{
				CloseByError("Unsupported protocol version");
				return false;
			}
			FClientState = TSSHClientState.csIdentificationLineReceived;
			if (!FEarlyIdString)
				SendIdentificationString(true);
			else
				FClientState = TSSHClientState.csIdentificationLineSent;
			if (FVersion == 2 && !FKexInitSent)
			{
				ArrangeSymmetricCiphers();
				if (FAutoAdjustCiphers)
					AdjustCiphers();
				SortAlgorithmsByPriority();
				SSH2SendKexInit();
				FKexInitSent = true;
			}
			FPacketLength = -1;
			FInBufferNeeded = CurrentInBlockSize() - FInBufferIndex;
			return true;
		}

		/// <summary>Drops the first Count bytes of FInBuffer.</summary>
		private void ConsumeInput(int Count)
		{
			int rest = FInBufferIndex - Count;
			if (rest > 0)
				Array.Copy(FInBuffer, Count, FInBuffer, 0, rest);
			FInBufferIndex = Math.Max(0, rest);
			FInBufferDeobfuscatedBytes = Math.Max(0, FInBufferDeobfuscatedBytes - Count);
		}

		/// <summary>One step of packet reading; false when more input is needed or the connection closed.</summary>
		private bool AnalysePacketStep()
		{
			bool established = FSSH2State == TSBSSHState.ssEstablished;
			bool aead = established && IsInboundEncryptionAEAD();
			bool etm = established && !aead && IsInboundMacETM();
			bool chacha = aead && (FEncryptionAlgorithmSC == 35 || FEncryptionAlgorithmSC == 36);
			int macSize = CurrentInMacSize();
			int blockSize = CurrentInBlockSize();
			if (FPacketLength < 0)
			{
				// the length field (and for plain CBC/CTR, the first block)
				int first = (aead || etm) ? 4 : blockSize;
				if (FInBufferIndex < first)
				{
					FInBufferNeeded = first - FInBufferIndex;
					return false;
				}
				byte[] head = new byte[first];
				if (!established || FInputCrypto == null || aead && !chacha || etm)
					Array.Copy(FInBuffer, 0, head, 0, first);
				else if (!SSH2DecryptPacket(FInBuffer, 0, ref head, 0, first))
				{
					DoError(105);
					CloseByError("Invalid MAC");
					return false;
				}
				uint plen = (uint)((head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]);
				if (plen < 5 || plen > 262144 + 1024)
				{
					DoError(6);
					CloseByError("Invalid packet");
					return false;
				}
				FPacketLength = (int)plen;
				FInSpool = head;
			}
			int total = 4 + FPacketLength + macSize;
			if (FInBufferIndex < total)
			{
				FInBufferNeeded = total - FInBufferIndex;
				return false;
			}
			byte[] payload;
			if (!DecodeInboundPacket(established, aead, etm, chacha, macSize, blockSize, out payload))
				return false;
			ConsumeInput(total);
			FPacketLength = -1;
			FInBufferNeeded = CurrentInBlockSize() - FInBufferIndex;
			SSH2ParseOnTransportLayer(payload, payload.Length);
			// the parse may have switched keys (NEWKEYS): the next length is read with them
			FInBufferNeeded = ((FSSH2State == TSBSSHState.ssEstablished && (IsInboundEncryptionAEAD() || IsInboundMacETM())) ? 4 : CurrentInBlockSize()) - FInBufferIndex;
			return FClientState != TSSHClientState.csBefore;
		}

		/// <summary>Decrypts and checks the whole packet in FInBuffer[0..4+length+mac); gives the payload.</summary>
		private bool DecodeInboundPacket(bool Established, bool Aead, bool Etm, bool Chacha, int MacSize, int BlockSize, out byte[] Payload)
		{
			Payload = null;
			int len = FPacketLength;
			byte[] plain;
			if (!Established || FInputCrypto == null)
			{
				plain = SBUtils.__Global.CloneArray(FInBuffer, 4, len);
				if (Established && MacSize > 0)
				{
					byte[] mac = SBUtils.__Global.CloneArray(FInBuffer, 4 + len, MacSize);
					if (!SSH2ValidateMAC(FInBuffer, 4 + len, null, 0, mac))
					{
						DoError(105);
						CloseByError("Invalid MAC");
						return false;
					}
				}
			}
			else if (Aead)
			{
				byte[] outBuf = new byte[len + 16];
				bool ok;
				// chacha20-poly1305: the length step already set the AAD (the encrypted length)
				ok = SSH2DecryptPacket(SBUtils.__Global.CloneArray(FInBuffer, 4, len + 16), 0, ref outBuf, 0, len + 16);
				if (!ok)
				{
					DoError(105);
					CloseByError("Invalid MAC");
					return false;
				}
				// the AEAD paths leave padding_length in FPaddingSize and the rest in outBuf
				int payloadLen = len - 1 - FPaddingSize;
				if (payloadLen < 1 || FPaddingSize < 4)
				{
					DoError(6);
					CloseByError("Invalid packet");
					return false;
				}
				Payload = SBUtils.__Global.CloneArray(outBuf, 0, payloadLen);
				return true;
			}
			else if (Etm)
			{
				byte[] mac = SBUtils.__Global.CloneArray(FInBuffer, 4 + len, MacSize);
				if (!SSH2ValidateMAC(FInBuffer, 4 + len, null, 0, mac))
				{
					DoError(105);
					CloseByError("Invalid MAC");
					return false;
				}
				plain = new byte[len];
				if (!SSH2DecryptPacket(SBUtils.__Global.CloneArray(FInBuffer, 4, len), 0, ref plain, 0, len))
				{
					DoError(105);
					CloseByError("Invalid MAC");
					return false;
				}
			}
			else
			{
				// first block already decrypted into FInSpool; decrypt the rest, then check the MAC
				// over the plain packet
				int restLen = 4 + len - FInSpool.Length;
				byte[] whole = new byte[4 + len];
				Array.Copy(FInSpool, 0, whole, 0, FInSpool.Length);
				if (restLen > 0)
				{
					byte[] rest = new byte[restLen];
					if (!SSH2DecryptPacket(SBUtils.__Global.CloneArray(FInBuffer, FInSpool.Length, restLen), 0, ref rest, 0, restLen))
					{
						DoError(105);
						CloseByError("Invalid MAC");
						return false;
					}
					Array.Copy(rest, 0, whole, FInSpool.Length, restLen);
				}
				if (MacSize > 0)
				{
					byte[] mac = SBUtils.__Global.CloneArray(FInBuffer, 4 + len, MacSize);
					if (!SSH2ValidateMAC(whole, 4 + len, null, 0, mac))
					{
						DoError(105);
						CloseByError("Invalid MAC");
						return false;
					}
				}
				plain = SBUtils.__Global.CloneArray(whole, 4, len);
			}
			int padding = plain[0];
			int n = len - 1 - padding;
			if (padding < 4 || n < 1)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return false;
			}
			Payload = SBUtils.__Global.CloneArray(plain, 1, n);
			return true;
		}

		#endregion

		#region key exchange (RFC 4253 7-8, RFC 4419, RFC 4432, RFC 5656, RFC 8731, RFC 8268)

		/// <summary>A reader over one message (the message byte is at 0).</summary>
		private sealed class MsgReader
		{
			private readonly byte[] FBuf;
			private readonly int FSize;
			public int Pos;

			public MsgReader(byte[] Buf, int Size, int Start)
			{
				FBuf = Buf;
				FSize = Size;
				Pos = Start;
			}

			public byte[] Str()
			{
				byte[] r = SBSSHUtils.__Global.ReadBuffer(FBuf, Pos, FSize);
				Pos += 4 + r.Length;
				return r;
			}

			public uint UInt32()
			{
				uint r = SBSSHUtils.__Global.ReadLength(FBuf, Pos, FSize);
				Pos += 4;
				return r;
			}

			public byte Byte()
			{
				if (Pos >= FSize)
					throw new EElSSHError("SSH data is shorter than its declared length");
				return FBuf[Pos++];
			}
		}

		/// <summary>The exchange hash of the negotiated kex over the concatenated fields.</summary>
		private byte[] ComputeExchangeHash(params byte[][] Fields)
		{
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(FSSH2Params.HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				foreach (byte[] f in Fields)
					if (f != null && f.Length > 0)
						hash.Update(f, 0, f.Length);
				return hash.Finish();
			}
			finally
			{
				object o = hash;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		private static byte[] Str(byte[] S)
		{
			return SBSSHUtils.__Global.WriteString(S, false);
		}

		private static byte[] MPInt(byte[] Magnitude)
		{
			return SBSSHUtils.__Global.WriteSSH2MPInt(Magnitude ?? new byte[0], Magnitude == null ? 0 : Magnitude.Length);
		}

		private static byte[] LIntBytes(SBMath.TLInt A)
		{
			byte[] tmp = new byte[A.Length * 4 + 8];
			int size = tmp.Length;
			SBUtils.__Global.LIntToPointer(A, ref tmp, ref size);
			return SBUtils.__Global.CloneArray(tmp, 0, size);
		}

		/// <summary>The common V_C, V_S, I_C, I_S, K_S head of every exchange hash.</summary>
		private byte[][] HashHead(byte[] HostKey)
		{
			return new byte[][] {
				Str(FHandshakeParams.ClientVersionString), Str(FHandshakeParams.ServerVersionString),
				Str(FHandshakeParams.ClientKexInit), Str(FHandshakeParams.ServerKexInit), Str(HostKey) };
		}

		/// <summary>
		/// The server's KEXINIT: kept for the exchange hash, its ten name-lists passed to
		/// OnKexInitReceived and SSH2ChooseAlgorithms (first client algorithm the server also has);
		/// the client answers with its own KEXINIT if not sent yet, then starts the chosen method.
		/// A guessed kex packet that follows a wrong guess is skipped.
		/// </summary>
		protected internal void SSH2ParseKexInit(byte[] Buffer, int Size)
		{
			TElStringList lines = new TElStringList();
			bool firstFollows;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				if (Size < 17)
					throw new EElSSHError("Invalid packet");
				SBUtils.__Global.SBMove(Buffer, 1, FServerCookie, 0, 16);
				r.Pos = 17;
				for (int i = 0; i < 10; i++)
					lines.Add(SBUtils.__Global.StringOfBytes(r.Str()));
				firstFollows = r.Byte() != 0;
				r.UInt32();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				object o = lines;
				SBUtils.__Global.FreeAndNil(ref o);
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			try
			{
				FHandshakeParams.ServerKexInit = SBUtils.__Global.CloneArray(Buffer, 0, Size);
				FKexActive = true;
				if (FOnKexInitReceived != null)
					FOnKexInitReceived(this, lines);
				if (!FKexInitSent)
				{
					if (FAutoAdjustCiphers)
						AdjustCiphers();
					SortAlgorithmsByPriority();
					SSH2SendKexInit();
					FKexInitSent = true;
				}
				else
					SortAlgorithmsByPriority();
				FLastError = 0;
				SSH2ChooseAlgorithms(lines);
				if (FLastError != 0 || FClientState == TSSHClientState.csBefore)
					return;
				DoCiphersNegotiated();
				if (firstFollows)
				{
					// the server guessed: its guess is right only when both first kex and host key names match ours
					string[] kex = lines[0].Split(',');
					string[] hk = lines[1].Split(',');
					if (kex.Length == 0 || hk.Length == 0 || kex[0] != SBSSHConstants.__Global.SSH2KexStrings[FSSH2Params.KexAlgorithm]
						|| hk[0] != SBSSHConstants.__Global.SSH2PublicStrings[FSSH2Params.ServerHostKeyAlgorithm])
						FSkipGuessedPacket = true;
				}
				SSH2StartKeyExchange();
			}
			finally
			{
				object o = lines;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		private bool FSkipGuessedPacket;

		/// <summary>Sends the first message of the negotiated key exchange.</summary>
		protected internal void SSH2StartKeyExchange()
		{
			int kex = FSSH2Params.KexAlgorithm;
			if (kex == 1 || kex == 2 || (kex >= 24 && kex <= 28))
			{
				SSH2KexDHGroupGenerate();
				byte[] e = MPInt(LIntBytes(FDHParams.E));
				FHandshakeParams.E = e;
				FOutBuffer[5] = (byte)SBSSHConstants.__Global.SSH2_MSG_KEXDH_INIT;
				Array.Copy(e, 0, FOutBuffer, 6, e.Length);
				SSH2SendOnTransportLayer(1 + e.Length);
			}
			else if (kex == 0 || kex == 3)
			{
				// RFC 4419: min, preferred, max group sizes
				uint min = 2048, n = 3072, max = 8192;
				FHandshakeParams.Min = SBUtils.__Global.GetBytes32(min);
				FHandshakeParams.N = SBUtils.__Global.GetBytes32(n);
				FHandshakeParams.Max = SBUtils.__Global.GetBytes32(max);
				FOutBuffer[5] = (byte)SBSSHConstants.__Global.SSH2_MSG_KEX_DH_GEX_REQUEST;
				Array.Copy(FHandshakeParams.Min, 0, FOutBuffer, 6, 4);
				Array.Copy(FHandshakeParams.N, 0, FOutBuffer, 10, 4);
				Array.Copy(FHandshakeParams.Max, 0, FOutBuffer, 14, 4);
				SSH2SendOnTransportLayer(13);
			}
			else if (kex >= 6 && kex <= 18)
			{
				SSH2KexECDHGroupGenerate();
				SSH2SendKexECDHInit();
			}
			else if (kex == 19)
			{
				SSH2KexC25519Generate();
				SSH2SendKexC25519Init();
			}
			else if (kex == 20)
			{
				SSH2KexC448Generate();
				SSH2SendKexC448Init();
			}
			else if (kex == 4 || kex == 5)
			{
				// RSA key exchange: the server speaks first (KEXRSA_PUBKEY)
			}
			else
			{
				DoError(7);
				CloseByError("Unsupported key exchange");
			}
		}

		private bool SkipGuessed()
		{
			if (FSkipGuessedPacket)
			{
				FSkipGuessedPacket = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks the host key and its signature over H, loads the key into ServerKey, sends
		/// NEWKEYS and keeps K and H until the server's NEWKEYS switches the keys.
		/// </summary>
		private void FinishKeyExchange(byte[] HostKey, byte[] Signature, byte[] KMpint, byte[] H)
		{
			byte[] hostAlg;
			byte[] certBody = null;
			try
			{
				hostAlg = SBSSHUtils.__Global.ReadBuffer(HostKey, 0, HostKey.Length);
				if (IsX509Algorithm(FSSH2Params.ServerHostKeyAlgorithm) && IsNewX509Algorithm(FSSH2Params.ServerHostKeyAlgorithm))
				{
					// RFC 6187: string name, uint32 count, string certificates..., uint32 ocsp count
					MsgReader r = new MsgReader(HostKey, HostKey.Length, 4 + hostAlg.Length);
					uint count = r.UInt32();
					if (count > 0)
						certBody = r.Str();
				}
				else if (IsX509Algorithm(FSSH2Params.ServerHostKeyAlgorithm))
					certBody = SBUtils.__Global.CloneArray(HostKey, 4 + hostAlg.Length, HostKey.Length - 4 - hostAlg.Length);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			FHandshakeParams.PubHostKey = HostKey;
			if (FSSH2Params.SessionID == null || FSSH2Params.SessionID.Length == 0)
				FSSH2Params.SessionID = SBUtils.__Global.CloneArray(H);
			if (!ValidateKex(hostAlg, HostKey, certBody, Signature, H, FSSH2Params.HashAlgorithm))
				return;
			LoadServerKey(hostAlg, HostKey, certBody);
			FKexKey = KMpint;
			FKexHash = H;
			SSH2SendNewKeys();
		}

		private void LoadServerKey(byte[] HostAlg, byte[] HostKey, byte[] CertBody)
		{
			try
			{
				FServerKey.Clear();
				if (CertBody != null)
				{
					SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate(null);
					cert.LoadFromBuffer(CertBody);
					FServerKey.Import(cert);
				}
				else
				{
					byte[] line = SBUtils.__Global.BytesOfString(SBUtils.__Global.StringOfBytes(HostAlg) + " " + Convert.ToBase64String(HostKey));
					FServerKey.LoadPublicKey(line, line.Length);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
		}

		private bool KexReplyError(Exception E)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				return true;
			DoError(6);
			CloseByError("Invalid packet");
			return false;
		}

		/// <summary>KEXDH_REPLY of the fixed groups: K_S, f, signature; K = f^x mod p.</summary>
		protected internal void SSH2ParseKexDHReply(byte[] Buffer, int Size)
		{
			if (SkipGuessed())
				return;
			byte[] hostKey, f, sig;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				hostKey = r.Str();
				f = r.Str();
				sig = r.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			FinishDH(hostKey, f, sig, null);
		}

		/// <summary>Checks 1 &lt; f &lt; p-1, computes K and H (with the GEX fields when Gex is given).</summary>
		private void FinishDH(byte[] HostKey, byte[] F, byte[] Sig, byte[][] Gex)
		{
			SBMath.TLInt fi, k;
			SBMath.__Global.LCreate(out fi);
			SBMath.__Global.LCreate(out k);
			try
			{
				int s = 0;
				while (s < F.Length && F[s] == 0)
					s++;
				if ((F.Length > 0 && (F[0] & 0x80) != 0))
				{
					DoError(6);
					CloseByError("Invalid DH value");
					return;
				}
				byte[] fmag = SBUtils.__Global.CloneArray(F, s, F.Length - s);
				SBUtils.__Global.PointerToLInt(ref fi, fmag);
				SBMath.TLInt pm1;
				SBMath.TLInt one;
				SBMath.__Global.LCreate(out pm1);
				SBMath.__Global.LCreate(out one);
				SBMath.__Global.LSub(FDHParams.P, one, ref pm1);
				bool bad = !SBMath.__Global.LGreater(fi, one) || !SBMath.__Global.LGreater(pm1, fi);
				SBMath.__Global.LDestroy(ref pm1);
				SBMath.__Global.LDestroy(ref one);
				if (bad)
				{
					DoError(6);
					CloseByError("Invalid DH value");
					return;
				}
				SBMath.__Global.LMModPower(fi, FDHParams.X, FDHParams.P, ref k, null, null, false);
				byte[] kmp = MPInt(LIntBytes(k));
				byte[][] head = HashHead(HostKey);
				byte[] h;
				if (Gex == null)
					h = ComputeExchangeHash(head[0], head[1], head[2], head[3], head[4], FHandshakeParams.E, Str(F), kmp);
				else
					h = ComputeExchangeHash(head[0], head[1], head[2], head[3], head[4], Gex[0], Gex[1], Gex[2], Gex[3], Gex[4], FHandshakeParams.E, Str(F), kmp);
				FHandshakeParams.F = Str(F);
				FinishKeyExchange(HostKey, Sig, kmp, h);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref fi);
				SBMath.__Global.LDestroy(ref k);
			}
		}

		/// <summary>KEX_DH_GEX_GROUP: the server's p and g; the client answers with e (GEX_INIT).</summary>
		protected internal void SSH2ParseKexDHGexGroup(byte[] Buffer, int Size)
		{
			if (SkipGuessed())
				return;
			byte[] p, g;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				p = r.Str();
				g = r.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			FHandshakeParams.P = Str(p);
			FHandshakeParams.G = Str(g);
			int ps = 0;
			while (ps < p.Length && p[ps] == 0)
				ps++;
			int bits = (p.Length - ps) * 8;
			if (bits < 1024 || bits > 8192 + 8)
			{
				DoError(7);
				CloseByError("Unsupported DH group size");
				return;
			}
			SBUtils.__Global.PointerToLInt(ref FDHParams.P, SBUtils.__Global.CloneArray(p, ps, p.Length - ps));
			int gs = 0;
			while (gs < g.Length && g[gs] == 0)
				gs++;
			SBUtils.__Global.PointerToLInt(ref FDHParams.G, SBUtils.__Global.CloneArray(g, gs, g.Length - gs));
			GenerateDHX();
			SSH2SendKexDHGexInit();
		}

		/// <summary>KEX_DH_GEX_REPLY: K_S, f, signature (H covers min, n, max, p, g).</summary>
		protected internal void SSH2ParseKexDHGexReply(byte[] Buffer, int Size)
		{
			byte[] hostKey, f, sig;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				hostKey = r.Str();
				f = r.Str();
				sig = r.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			FinishDH(hostKey, f, sig, new byte[][] { FHandshakeParams.Min, FHandshakeParams.N, FHandshakeParams.Max, FHandshakeParams.P, FHandshakeParams.G });
		}

		/// <summary>KEX_ECDH_REPLY: K_S, Q_S, signature; K = x of d*Q_S.</summary>
		protected internal void SSH2ParseKexECDHReply(byte[] Buffer, int Size)
		{
			if (SkipGuessed())
				return;
			byte[] hostKey, qs, sig;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				hostKey = r.Str();
				qs = r.Str();
				sig = r.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			byte[] k = null;
			try
			{
				if (FECDHParams.CurveID >= 0 && FECDHParams.CurveID <= 2)
					k = NistEcdhSecret(FECDHParams.CurveID, FECDHParams.D, FECDHParams.QX, FECDHParams.QY, qs);
				else
					k = LibraryEcdhSecret(qs);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(6);
				CloseByError("Invalid ECDH value");
				return;
			}
			FECDHParams.K = k;
			byte[] kmp = MPInt(k);
			byte[][] head = HashHead(hostKey);
			byte[] h = ComputeExchangeHash(head[0], head[1], head[2], head[3], head[4], Str(FECDHParams.Q), Str(qs), kmp);
			FinishKeyExchange(hostKey, sig, kmp, h);
		}

		/// <summary>curve25519-sha256 reply (RFC 8731): Q_S 32 bytes, K the X25519 result as mpint.</summary>
		protected internal void SSH2ParseKexC25519Reply(byte[] Buffer, int Size)
		{
			if (SkipGuessed())
				return;
			byte[] hostKey, qs, sig;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				hostKey = r.Str();
				qs = r.Str();
				sig = r.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			if (qs.Length != 32)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			SSH2KexC25519Power(qs);
			if (IsAllZero(FC25519Params.K))
			{
				DoError(6);
				CloseByError("Invalid curve25519 value");
				return;
			}
			byte[] kmp = MPInt(FC25519Params.K);
			byte[][] head = HashHead(hostKey);
			byte[] h = ComputeExchangeHash(head[0], head[1], head[2], head[3], head[4], Str(FC25519Params.PublicKey), Str(qs), kmp);
			FinishKeyExchange(hostKey, sig, kmp, h);
		}

		/// <summary>curve448-sha512 reply: Q_S 56 bytes.</summary>
		protected internal void SSH2ParseKexC448Reply(byte[] Buffer, int Size)
		{
			if (SkipGuessed())
				return;
			byte[] hostKey, qs, sig;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				hostKey = r.Str();
				qs = r.Str();
				sig = r.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			if (qs.Length != 56)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			SSH2KexC448Power(qs);
			if (IsAllZero(FC448Params.K))
			{
				DoError(6);
				CloseByError("Invalid curve448 value");
				return;
			}
			byte[] kmp = MPInt(FC448Params.K);
			byte[][] head = HashHead(hostKey);
			byte[] h = ComputeExchangeHash(head[0], head[1], head[2], head[3], head[4], Str(FC448Params.PublicKey), Str(qs), kmp);
			FinishKeyExchange(hostKey, sig, kmp, h);
		}

		private static bool IsAllZero(byte[] A)
		{
			if (A == null)
				return true;
			int acc = 0;
			foreach (byte b in A)
				acc |= b;
			return acc == 0;
		}

		/// <summary>
		/// RSA key exchange (RFC 4432): K_S and the transient key K_T; the client draws K (mpint
		/// of hLen*8 - 2*hLen - 49 bits ... below the key size), sends it RSAES-OAEP encrypted.
		/// </summary>
		protected internal void SSH2ParseKexRSAPubKey(byte[] Buffer, int Size)
		{
			int kex = FSSH2Params.KexAlgorithm;
			if (kex != 4 && kex != 5)
			{
				DoError(3);
				CloseByError("Invalid packet");
				return;
			}
			byte[] hostKey, tkey, e, n;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				hostKey = r.Str();
				tkey = r.Str();
				MsgReader kr = new MsgReader(tkey, tkey.Length, 0);
				kr.Str();
				e = kr.Str();
				n = kr.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			int hLen = kex == 4 ? 20 : 32;
			int ns = 0;
			while (ns < n.Length && n[ns] == 0)
				ns++;
			int kLenBits = (n.Length - ns) * 8;
			int secretBits = kLenBits - 2 * hLen * 8 - 49;
			if (secretBits < 8)
			{
				DoError(6);
				CloseByError("Transient RSA key too short");
				return;
			}
			byte[] secret = new byte[(secretBits + 7) / 8];
			SBRandom.__Global.SBRndGenerate(secret, 0, secret.Length);
			int extra = secret.Length * 8 - secretBits;
			secret[0] &= (byte)(0xFF >> extra);
			byte[] kmp = MPInt(secret);
			byte[] encrypted;
			using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create())
			{
				System.Security.Cryptography.RSAParameters prm = new System.Security.Cryptography.RSAParameters();
				prm.Modulus = SBUtils.__Global.CloneArray(n, ns, n.Length - ns);
				int es = 0;
				while (es < e.Length - 1 && e[es] == 0)
					es++;
				prm.Exponent = SBUtils.__Global.CloneArray(e, es, e.Length - es);
				rsa.ImportParameters(prm);
				encrypted = rsa.Encrypt(kmp, kex == 4 ? System.Security.Cryptography.RSAEncryptionPadding.OaepSHA1 : System.Security.Cryptography.RSAEncryptionPadding.OaepSHA256);
			}
			FRSAKexHostKey = hostKey;
			FRSAKexEncryptedSecret = encrypted;
			FHandshakeParams.E = Str(tkey);
			FKexKey = kmp;
			SSH2SendKexRSASecret(encrypted, 0, encrypted.Length);
		}

		/// <summary>KEXRSA_DONE: the signature over H = hash(V_C, V_S, I_C, I_S, K_S, K_T, encrypted secret, K).</summary>
		protected internal void SSH2ParseKexRSADone(byte[] Buffer, int Size)
		{
			byte[] sig;
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				sig = r.Str();
			}
			catch (Exception E)
			{
				if (KexReplyError(E))
					throw;
				return;
			}
			if (FRSAKexHostKey == null)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			byte[][] head = HashHead(FRSAKexHostKey);
			byte[] h = ComputeExchangeHash(head[0], head[1], head[2], head[3], head[4], FHandshakeParams.E, Str(FRSAKexEncryptedSecret), FKexKey);
			FinishKeyExchange(FRSAKexHostKey, sig, FKexKey, h);
		}

		/// <summary>
		/// The server's NEWKEYS: the keys derived from K and H (RFC 4253 7.2) take effect for both
		/// directions; after the first exchange the client asks for the ssh-userauth service.
		/// </summary>
		protected internal void SSH2ParseServerNewkeys(byte[] Buffer, int Size)
		{
			if (FKexKey == null || FKexHash == null)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			bool first = FSSH2State != TSBSSHState.ssEstablished;
			SSH2GenerateKeys(FKexKey, FKexHash, FKexHash.Length);
			FSSH2State = TSBSSHState.ssEstablished;
			FKexActive = false;
			FKexInitSent = false;
			FKexKey = null;
			FKexHash = null;
			if (first && !FRenegotiating)
				SSH2SendServiceRequest((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_SSH_USERAUTH);
			else
			{
				FRenegotiating = false;
				SSH2FlushConnections();
			}
		}

		/// <summary>SSH_MSG_DISCONNECT: reason code, description, language.</summary>
		protected internal void SSH2ParseServerDisconnect(byte[] Buffer, int Size)
		{
			try
			{
				MsgReader r = new MsgReader(Buffer, Size, 1);
				uint code = r.UInt32();
				FServerCloseReason = DecodeString(r.Str());
				FErrorString = FServerCloseReason;
				if (code != SBSSHConstants.__Global.SSH2_DISCONNECT_BY_APPLICATION)
					DoError((int)code);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
			CloseByError(FServerCloseReason ?? "Connection closed by server");
		}

		/// <summary>
		/// Before the reply to an exit-status/exit-signal that asks for one: the data still held
		/// for the channels goes out first, so it precedes the reply (RFC 4254 6.10).
		/// </summary>
		protected internal void SSH2ProcessExitReplyRequest()
		{
			SSH2FlushConnections();
		}

		#endregion

		#region SSH-1 sending (protocol 1.5: length, 1-8 padding bytes, type, data, CRC-32)

		/// <summary>
		/// Frames the SSH-1 packet whose type byte and data are at FOutBuffer[16..16+Size):
		/// padding goes in front of it, the length (type+data+CRC) before that, CRC-32 over padding,
		/// type and data after it; encrypted from the padding on once the session key is in use.
		/// </summary>
		protected internal void SSH1SendOnTransportLayer(int Size)
		{
			int len = Size + 4;
			int pad = 8 - (len % 8);
			int start = 16 - pad;
			if (FSSH1State == TSSH1State.stEncrypted)
				SBRandom.__Global.SBRndGenerate(FOutBuffer, start, pad);
			else
				Array.Clear(FOutBuffer, start, pad);
			uint crc = SBCRC.__Global.CRC32(FOutBuffer, start, pad + Size);
			int p = 16 + Size;
			FOutBuffer[p] = (byte)(crc >> 24);
			FOutBuffer[p + 1] = (byte)(crc >> 16);
			FOutBuffer[p + 2] = (byte)(crc >> 8);
			FOutBuffer[p + 3] = (byte)crc;
			FOutBuffer[start - 4] = (byte)(len >> 24);
			FOutBuffer[start - 3] = (byte)(len >> 16);
			FOutBuffer[start - 2] = (byte)(len >> 8);
			FOutBuffer[start - 1] = (byte)len;
			FSSH1ClientLastMessage = FOutBuffer[16];
			int body = pad + len;
			byte[] packet = new byte[4 + body];
			Array.Copy(FOutBuffer, start - 4, packet, 0, 4);
			if (FSSH1State == TSSH1State.stEncrypted)
			{
				byte[] enc = new byte[body];
				SSH1EncryptPacket(SBUtils.__Global.CloneArray(FOutBuffer, start, body), ref enc, body);
				Array.Copy(enc, 0, packet, 4, body);
			}
			else
				Array.Copy(FOutBuffer, start, packet, 4, body);
			DoSend(packet, packet.Length);
		}

		private void SSH1Send(TSSH1TransportPacketType Type, params byte[][] Parts)
		{
			FOutBuffer[16] = (byte)Type;
			int p = 17;
			foreach (byte[] part in Parts)
			{
				if (part == null)
					continue;
				Array.Copy(part, 0, FOutBuffer, p, part.Length);
				p += part.Length;
			}
			SSH1SendOnTransportLayer(p - 16);
		}

		private static byte[] SSH1String(byte[] S)
		{
			return SBSSHUtils.__Global.WriteString(S, false);
		}

		/// <summary>SSH-1 mp-int: 16-bit bit count, then the bytes.</summary>
		private static byte[] SSH1MPInt(byte[] Magnitude, int Size)
		{
			int s = 0;
			while (s < Size && Magnitude[s] == 0)
				s++;
			int n = Size - s;
			int bits = n == 0 ? 0 : (n - 1) * 8 + (32 - System.Numerics.BitOperations.LeadingZeroCount((uint)Magnitude[s]));
			byte[] r = new byte[2 + n];
			r[0] = (byte)(bits >> 8);
			r[1] = (byte)bits;
			Array.Copy(Magnitude, s, r, 2, n);
			return r;
		}

		/// <summary>
		/// SSH_CMSG_SESSION_KEY: cipher, the server's cookie, the session key XORed with the
		/// session id and encrypted with the smaller then the larger RSA key (PKCS#1 v1.5), flags.
		/// </summary>
		protected internal void SSH1SendSessionKey()
		{
			byte[] key = SBUtils.__Global.CloneArray(FSSH1Params.SessionKey);
			for (int i = 0; i < 16; i++)
				key[i] ^= FSSH1Params.SessionID[i];
			SBMath.TLInt first = FSSH1ServerRSAParams.Modulus, firstE = FSSH1ServerRSAParams.PublicExponent;
			SBMath.TLInt second = FSSH1HostRSAParams.Modulus, secondE = FSSH1HostRSAParams.PublicExponent;
			if (SBMath.__Global.LGreater(first, second))
			{
				first = FSSH1HostRSAParams.Modulus; firstE = FSSH1HostRSAParams.PublicExponent;
				second = FSSH1ServerRSAParams.Modulus; secondE = FSSH1ServerRSAParams.PublicExponent;
			}
			byte[] enc = SSH1RSAEncrypt(key, first, firstE);
			enc = SSH1RSAEncrypt(enc, second, secondE);
			SSH1Send(TSSH1TransportPacketType.sshpSessionKey, new byte[] { (byte)FSSH1Params.Cipher },
				SBUtils.__Global.CloneArray(FServerCookie, 0, 8), SSH1MPInt(enc, enc.Length), SBUtils.__Global.GetBytes32(0));
		}

		private static byte[] SSH1RSAEncrypt(byte[] Data, SBMath.TLInt N, SBMath.TLInt E)
		{
			using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create())
			{
				System.Security.Cryptography.RSAParameters prm = new System.Security.Cryptography.RSAParameters();
				prm.Modulus = LIntBytes(N);
				prm.Exponent = LIntBytes(E);
				rsa.ImportParameters(prm);
				return rsa.Encrypt(Data, System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
			}
		}

		protected internal void SSH1SendUser()
		{
			SSH1Send(TSSH1TransportPacketType.sshpUser, SSH1String(EncodeString(FUserName)));
		}

		protected internal void SSH1SendAuthPassword()
		{
			SSH1Send(TSSH1TransportPacketType.sshpAuthPassword, SSH1String(EncodeString(FPassword)));
		}

		protected internal void SSH1SendAuthRSA(byte[] Modulus, int Size)
		{
			FCurrentRSAAuth = (int)TSBSSH1Auth.SSH_AUTH_RSA;
			SSH1Send(TSSH1TransportPacketType.sshpAuthRSA, SSH1MPInt(Modulus, Size));
		}

		protected internal void SSH1SendAuthRhostsRSA(byte[] Modulus, int Size, byte[] Exponent, int ExponentSize)
		{
			FCurrentRSAAuth = (int)TSBSSH1Auth.SSH_AUTH_RHOSTS_RSA;
			int bits = SSH1MPInt(Modulus, Size).Length > 2 ? (Size - CountLeadingZeroBytes(Modulus, Size)) * 8 : 0;
			SSH1Send(TSSH1TransportPacketType.sshpAuthRhostsRSA, SSH1String(EncodeString(FClientUserName ?? FUserName)),
				SBUtils.__Global.GetBytes32((uint)bits), SSH1MPInt(Exponent, ExponentSize), SSH1MPInt(Modulus, Size));
		}

		private static int CountLeadingZeroBytes(byte[] A, int Size)
		{
			int s = 0;
			while (s < Size && A[s] == 0)
				s++;
			return s;
		}

		protected internal void SSH1SendExecCmd(byte[] Command)
		{
			SSH1Send(TSSH1TransportPacketType.sshpExecCmd, SSH1String(Command));
		}

		protected internal void SSH1SendStdinData(byte[] Buffer, int Offset, int Size)
		{
			SSH1Send(TSSH1TransportPacketType.sshpStdinData, SSH1String(SBUtils.__Global.CloneArray(Buffer, Offset, Size)));
		}

		protected internal void SSH1SendChannelClose(uint Channel)
		{
			SSH1Send(TSSH1TransportPacketType.sshpChannelClose, SBUtils.__Global.GetBytes32(Channel));
		}

		protected internal void SSH1SendChannelCloseConfirmation(uint Channel)
		{
			SSH1Send(TSSH1TransportPacketType.sshpChannelCloseConfirmation, SBUtils.__Global.GetBytes32(Channel));
		}

		protected internal void SSH1SendChannelOpenFailure(uint Channel)
		{
			SSH1Send(TSSH1TransportPacketType.sshpChannelOpenFailure, SBUtils.__Global.GetBytes32(Channel));
		}

		protected internal void SSH1SendDisconnect(byte[] Reason)
		{
			SSH1Send(TSSH1TransportPacketType.sshpDisconnect, SSH1String(Reason));
		}

		#endregion
	}
}
