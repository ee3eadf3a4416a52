using System;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBX509;

namespace SBSSHServer
{
	/// <summary>
	/// The server's receive engine and the members its packet, key-exchange, userauth and channel
	/// code calls: packet header parsing, payload dispatch by message number, MACs of both
	/// directions, the channel messages the server sends, the DH/GEX init handlers, the client's
	/// identification line and the handshake-obfuscation seed.
	/// </summary>
	public partial class TElSSHServer
	{
		protected internal TSSHReceiveState FReceiveState;
		/// <summary>Encrypt-then-MAC: the clear 4-byte packet length, the MAC's first input.</summary>
		protected internal byte[] FPreDecryptedBuf;
		/// <summary>Where the still encrypted rest of the packet starts in FInBuffer.</summary>
		protected internal int FInBufferOffset;
		/// <summary>The packet's first bytes (plain or decrypted), kept out of FInBuffer.</summary>
		protected internal byte[] FInBufferHeader;
		protected internal byte FSSH2ServerLastMessage;
		protected internal int FKexBits;
		/// <summary>The client's certificate from its last accepted X.509 user key.</summary>
		protected internal TElX509Certificate FPeerCert;
		private int FInPacketLength;

		#region debug

		/// <summary>Writes Message to the dumper when Level is within FDebugLevel.</summary>
		protected internal void DoDebug(string Message, int Level)
		{
			if (Level > FDebugLevel || SBDumper.__Global.Dumper == null)
				return;
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "DoDebug", Message);
		}

		/// <summary>A step marker: written like a level-2 message.</summary>
		protected internal void DoDebug(string Message, SBDumper.TSBDumperMessageType2 Kind)
		{
			DoDebug(Message, 2);
		}

		/// <summary>Size bytes of Buffer as space-separated hex, 16 to a line.</summary>
		protected internal static string FormatBuf(byte[] Buffer, int Size)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int n = Math.Min(Size, Buffer != null ? Buffer.Length : 0);
			for (int i = 0; i < n; i++)
			{
				sb.Append(Buffer[i].ToString("X2"));
				sb.Append((i % 16 == 15) ? "\r\n" : " ");
			}
			return sb.ToString();
		}

		#endregion

		#region identification line and obfuscation seed

		/// <summary>
		/// The client's version line of Size bytes (CR/LF cut off): "SSH-protoversion-softwareversion
		/// [comments]". It becomes V_C of the exchange hash; the part after the second dash is the
		/// client's software name. Protocol 2.0 and 1.99 are taken, any other ends the connection.
		/// </summary>
		protected internal void ParseClientIdentificationString(byte[] Buffer, int Size)
		{
			if (Size < 0)
				Size = 0;
			byte[] line = SBUtils.__Global.CloneArray(Buffer, 0, Size);
			FHandshakeParams.ClientVersionString = line;
			string s = SBUtils.__Global.StringOfBytes(line);
			int dash = s.Length > 4 ? s.IndexOf('-', 4) : -1;
			string proto = dash > 4 ? s.Substring(4, dash - 4) : "";
			FClientSoftwareName = dash > 0 ? SBUtils.__Global.CloneArray(line, dash + 1, line.Length - dash - 1) : SBUtils.__Global.EmptyArray();
			if (!s.StartsWith("SSH-", StringComparison.Ordinal) || (proto != "2.0" && proto != "1.99"))
			{
				DoError(2);
				CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_VERSION_NOT_SUPPORTED, "Protocol version not supported");
				return;
			}
			FVersion = 2;
		}

		/// <summary>
		/// The client's obfuscation seed message: seed (16 bytes), then under the RC4 stream keyed
		/// from it the magic 0x0BF5CA7E, a 32-bit junk length (at most 0x2000) and the junk. When it
		/// has been read, the server sends its (obfuscated) identification line. A wrong magic or
		/// length marks the seed failed; the input is then read and dropped.
		/// </summary>
		protected internal void ParseObfuscationSeed()
		{
			if (FInBufferNeeded > 0)
				return;
			if (!FObfuscationInitialized)
			{
				FObfuscationSeed = SBUtils.__Global.CloneArray(FInBuffer, 0, 16);
				InitializeObfuscation(true);
				FObfuscationInitialized = true;
				DeobfuscateInput(FInBuffer, 16, 8);
				uint magic = SBUtils.__Global.SwapUInt32(FInBuffer, 16);
				uint junk = SBUtils.__Global.SwapUInt32(FInBuffer, 20);
				FInBufferIndex = 0;
				if (magic != 0x0BF5CA7Eu || junk > 0x2000u)
				{
					FObfuscationFailed = true;
					FObfuscatePackets = false;
					FInBufferNeeded = 16;
					return;
				}
				FInBufferNeeded = (int)junk;
				if (junk > 0)
					return;
			}
			else
			{
				DeobfuscateInput(FInBuffer, 0, FInBufferIndex);
				FInBufferIndex = 0;
			}
			FObfuscationSeedReceived = true;
			FInBufferNeeded = 255;
			FInBufferDeobfuscatedBytes = 0;
			SendIdentificationString();
		}

		/// <summary>Handshake obfuscation ends once the negotiated keys are in use.</summary>
		protected internal void FinalizeObfuscation()
		{
			FObfuscatePackets = false;
			FInBufferDeobfuscatedBytes = 0;
		}

		/// <summary>Bytes that came after the client's version line are read before new input.</summary>
		protected internal override void DoReceive(ref byte[] Buffer, int MaxSize, out int Written)
		{
			int spooled = FInSpool != null ? FInSpool.Length : 0;
			if (spooled == 0)
			{
				base.DoReceive(ref Buffer, MaxSize, out Written);
				return;
			}
			Written = Math.Min(spooled, MaxSize);
			SBUtils.__Global.SBMove(FInSpool, 0, Buffer, 0, Written);
			FInSpool = SBUtils.__Global.CloneArray(FInSpool, Written, spooled - Written);
		}

		#endregion

		#region packet layer

		private bool InboundAead()
		{
			int enc = FSSH2Params.EncryptionAlgorithmCS;
			return FSSH2State == TSBSSHState.ssEstablished && enc >= 31 && enc <= 36;
		}

		private int InboundMacSize()
		{
			return FSSH2State == TSBSSHState.ssEstablished ? SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS] : 0;
		}

		/// <summary>
		/// The first bytes of a packet (Size of them at the start of Buffer): the first cipher block
		/// (8 bytes in the clear), or the 4-byte length alone with AEAD ciphers and encrypt-then-MAC.
		/// Reads the packet length, keeps the header bytes out of FInBuffer (FInBufferHeader, and
		/// the clear length as first MAC input with EtM) and asks for the rest with its MAC or tag.
		/// </summary>
		protected internal void SSH2ParseTransportLayerHeader(byte[] Buffer, int Size)
		{
			bool established = FSSH2State == TSBSSHState.ssEstablished;
			int mac = FSSH2Params.MacAlgorithmCS;
			int macSize = InboundMacSize();
			bool aead = InboundAead();
			bool etm = established && !aead && (mac == 19 || mac == 20);
			int enc = FSSH2Params.EncryptionAlgorithmCS;
			byte[] head = null;
			FInBufferOffset = 0;
			FPreDecryptedBuf = null;
			try
			{
				if (aead)
				{
					head = SBUtils.__Global.CloneArray(Buffer, 0, 4);
					if (enc == 35 || enc == 36)
						SSH2DecryptPacket(Buffer, 0, ref head, 0, 4);
					FInPacketLength = (int)SBUtils.__Global.SwapUInt32(head, 0);
					FInBufferHeader = null;
					FPaddingSize = 0;
					ShiftInBuffer(Size);
					FInBufferNeeded = FInPacketLength + macSize;
				}
				else if (etm)
				{
					FPreDecryptedBuf = SBUtils.__Global.CloneArray(Buffer, 0, 4);
					FInBufferHeader = SBUtils.__Global.CloneArray(Buffer, 0, 4);
					FInPacketLength = (int)SBUtils.__Global.SwapUInt32(Buffer, 0);
					FPaddingSize = 0;
					ShiftInBuffer(4);
					FInBufferNeeded = FInPacketLength - FInBufferIndex + macSize;
				}
				else
				{
					head = SBUtils.__Global.CloneArray(Buffer, 0, Size);
					if (established && !SSH2DecryptPacket(Buffer, 0, ref head, 0, Size))
						throw new EElSSHError("Invalid packet");
					FInBufferHeader = head;
					FInPacketLength = (int)SBUtils.__Global.SwapUInt32(head, 0);
					FPaddingSize = head[4];
					ShiftInBuffer(Size);
					FInBufferNeeded = 4 + FInPacketLength - Size + macSize;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				FInPacketLength = -1;
			}
			int block = Math.Max(8, established ? FSSH2Params.EncCSBlockSize : 8);
			// RFC 4253 6: at least 16 bytes with 4 bytes of padding; 256 KiB is the most taken.
			if (FInPacketLength < ((aead || etm) ? 8 : 12) || FInPacketLength > 262144 || FInBufferNeeded < 0
				|| (!aead && !etm && (FPaddingSize < 4 || FPaddingSize > FInPacketLength - 2 || (4 + FInPacketLength) % block != 0)))
			{
				DoError(6);
				CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
				FInBufferNeeded = 0;
			}
			else if (FInBufferNeeded == 0)
				AnalyseBuffer();
		}

		/// <summary>Drops the first Count bytes of FInBuffer; what follows moves to its start.</summary>
		private void ShiftInBuffer(int Count)
		{
			int rest = FInBufferIndex - Count;
			if (rest > 0)
				Array.Copy(FInBuffer, Count, FInBuffer, 0, rest);
			FInBufferIndex = Math.Max(0, rest);
			// handshake obfuscation counts the bytes already turned back from the buffer's start
			FInBufferDeobfuscatedBytes = Math.Max(0, FInBufferDeobfuscatedBytes - Count);
		}

		/// <summary>
		/// A whole packet is in: FInBufferHeader followed by Buffer (decrypted, MAC checked). With
		/// AEAD ciphers Buffer holds the payload alone (Size bytes); otherwise the payload is taken
		/// from the packet's own length and padding fields. The payload is decompressed when zlib
		/// is on, then handed to the parser of its message number; the client's sequence number
		/// counts the packet afterwards.
		/// </summary>
		protected internal void SSH2ParseOnTransportLayer(byte[] Buffer, int Size)
		{
			byte[] payload;
			if (InboundAead())
			{
				if (Size < 1)
				{
					DoError(6);
					CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
					return;
				}
				payload = SBUtils.__Global.CloneArray(Buffer, 0, Size);
			}
			else
			{
				byte[] packet = SBUtils.__Global.SBConcatArrays(FInBufferHeader ?? SBUtils.__Global.EmptyArray(), SBUtils.__Global.CloneArray(Buffer, 0, Math.Max(0, FInBufferIndex)));
				int pad = packet.Length > 4 ? packet[4] : 0;
				int payloadLen = FInPacketLength - pad - 1;
				if (packet.Length < 5 || pad < 4 || payloadLen < 1 || 5 + payloadLen > packet.Length)
				{
					DoError(6);
					CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
					return;
				}
				payload = SBUtils.__Global.CloneArray(packet, 5, payloadLen);
				FInBufferHeader = null;
			}
			try
			{
				if (FSSH2State == TSBSSHState.ssEstablished && FZlibInitialized
					&& (FSSH2Params.CompAlgorithmCS == 1 || (FSSH2Params.CompAlgorithmCS == 2 && FSSH2AuthenticationPassed)))
				{
					try
					{
						SSH2DecompressPacket(payload, payload.Length);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						DoError(106);
						CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_COMPRESSION_ERROR, "Decompression failed");
						return;
					}
					payload = SBUtils.__Global.CloneArray(FDecompressionBuffer);
					if (payload.Length < 1)
					{
						DoError(6);
						CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
						return;
					}
				}
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
					DoDebug("Received command: " + payload[0].ToString(), 1);
				SSH2Dispatch(payload[0], payload, payload.Length);
			}
			finally
			{
				FSSH2ClientSequenceNumber = FSSH2ClientSequenceNumber + 1;
			}
		}

		private bool IsDHGroupKex { get { int k = FSSH2Params.KexAlgorithm; return k == 1 || k == 2 || (k >= 24 && k <= 28); } }
		private bool IsGexKex { get { return FSSH2Params.KexAlgorithm == 0 || FSSH2Params.KexAlgorithm == 3; } }
		private bool IsRSAKex { get { return FSSH2Params.KexAlgorithm == 4 || FSSH2Params.KexAlgorithm == 5; } }
		private bool IsECDHKex { get { return FSSH2Params.KexAlgorithm >= 6 && FSSH2Params.KexAlgorithm <= 18; } }

		/// <summary>Hands a payload to the parser of its message number (RFC 4250 4.1).</summary>
		private void SSH2Dispatch(byte Msg, byte[] P, int Size)
		{
			// A guessed key exchange packet after a wrong guess (see SSH2ParseKexInit) is dropped.
			if (FIgnoreNextKexPacket && Msg >= 30 && Msg <= 49)
			{
				FIgnoreNextKexPacket = false;
				return;
			}
			// The connection protocol starts only after user authentication (RFC 4252 5.1).
			if (Msg >= 80 && Msg <= 127 && !FSSH2AuthenticationPassed)
			{
				DoError(6);
				CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
				return;
			}
			switch (Msg)
			{
				case 1: SSH2ParseClientDisconnect(P, Size); break;
				case 2: break;
				case 3: break;
				case 4: SSH2ParseClientDebug(P, Size); break;
				case 5: SSH2ParseClientServiceRequest(P, Size); break;
				case 7: break;
				case 20: SSH2ParseKexInit(P, Size); break;
				case 21: SSH2ParseClientNewkeys(P, Size); break;
				case 30:
					if (IsDHGroupKex) SSH2ParseKexDHInit(P, Size);
					else if (IsGexKex) SSH2ParseKexDHGexRequestOld(P, Size);
					else if (IsECDHKex) SSH2ParseKexECDHInit(P, Size);
					else if (FSSH2Params.KexAlgorithm == 19) SSH2ParseKexC25519Init(P, Size);
					else if (FSSH2Params.KexAlgorithm == 20) SSH2ParseKexC448Init(P, Size);
					else SSH2ParseUnrecognizedMessage(P, Size);
					break;
				case 32:
					if (IsGexKex) SSH2ParseKexDHGexInit(P, Size);
					else if (IsRSAKex) SSH2ParseKexRSASecret(P, Size);
					else SSH2ParseUnrecognizedMessage(P, Size);
					break;
				case 34:
					if (IsGexKex) SSH2ParseKexDHGexRequest(P, Size);
					else SSH2ParseUnrecognizedMessage(P, Size);
					break;
				case 50: SSH2ParseClientUserauthRequest(P, Size); break;
				case 61: SSH2ParseClientUserauthInfoResponse(P, Size); break;
				case 80: SSH2ParseClientGlobalRequest(P, Size); break;
				case 81: break;
				case 82: break;
				case 90: SSH2ParseClientChannelOpen(P, Size); break;
				case 91: SSH2ParseClientChannelOpenConfirmation(P, Size); break;
				case 92: SSH2ParseClientChannelOpenFailure(P, Size); break;
				case 93: SSH2ParseClientChannelWindowAdjust(P, Size); break;
				case 94: SSH2ParseClientChannelData(P, Size); break;
				case 95: SSH2ParseClientChannelExtendedData(P, Size); break;
				case 96: SSH2ParseClientChannelEOF(P, Size); break;
				case 97: SSH2ParseClientChannelClose(P, Size); break;
				case 98: SSH2ParseClientChannelRequest(P, Size); break;
				case 99: SSH2ParseClientChannelSuccess(P, Size); break;
				case 100: SSH2ParseClientChannelFailure(P, Size); break;
				default: SSH2ParseUnrecognizedMessage(P, Size); break;
			}
		}

		/// <summary>
		/// MAC of an outgoing packet (Size bytes of P): server-to-client key and algorithm over the
		/// server's sequence number and the data. Empty with the "none" MAC.
		/// </summary>
		protected internal byte[] SSH2ComputeMAC(byte[] P, int Size)
		{
			return ComputeMac(P, Size, null, 0, FSSH2ServerSequenceNumber, FSSH2Params.MacAlgorithmSC, FSSH2Params.MacKeySC);
		}

		/// <summary>
		/// Checks the MAC of an incoming packet: client-to-server key and algorithm over the
		/// client's sequence number, then Size1 bytes of Chunk1 and Size2 bytes of Chunk2.
		/// </summary>
		protected internal bool SSH2ValidateMAC(byte[] Chunk1, int Size1, byte[] Chunk2, int Size2, byte[] OrigDigest)
		{
			if (Size1 < 0 || Size2 < 0)
				return false;
			if (FSSH2Params.MacAlgorithmCS == 4)
				return true;
			byte[] mac = ComputeMac(Chunk1, Size1, Chunk2, Size2, FSSH2ClientSequenceNumber, FSSH2Params.MacAlgorithmCS, FSSH2Params.MacKeyCS);
			return SBUtils.__Global.CompareHashes(mac, 0, mac != null ? mac.Length : 0, OrigDigest, 0, OrigDigest != null ? OrigDigest.Length : 0);
		}

		private byte[] ComputeMac(byte[] Chunk1, int Size1, byte[] Chunk2, int Size2, uint SeqNo, int MacAlg, byte[] MacKey)
		{
			if (MacAlg == 4 || Size1 < 0)
				return SBUtils.__Global.EmptyArray();
			SBHashFunction.TElHMACKeyMaterial key = new SBHashFunction.TElHMACKeyMaterial(null);
			key.Key = MacKey;
			SBHashFunction.TElHashFunction hasher = null;
			try
			{
				byte[] seq = SBUtils.__Global.GetBytes32(SeqNo);
				hasher = new SBHashFunction.TElHashFunction(SSH2GetHMACAlgorithmConstant(MacAlg), key, FCryptoProviderManager, null);
				if (MacAlg >= 10 && MacAlg <= 13)
					key.Nonce = SBUtils.__Global.SBConcatArrays(new byte[4], seq);
				else
					hasher.Update(seq, 0, 4);
				if (Size1 > 0)
					hasher.Update(Chunk1, 0, Size1);
				if (Size2 > 0)
					hasher.Update(Chunk2, 0, Size2);
				byte[] result = SBUtils.__Global.CloneArray(hasher.Finish());
				SBUtils.__Global.SetLength(ref result, SBSSHConstants.__Global.SSH2MacDigestSizes[MacAlg]);
				return result;
			}
			finally
			{
				object o = hasher;
				SBUtils.__Global.FreeAndNil(ref o);
				o = key;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>Error code of a client's disconnect reason: 100 plus the RFC 4253 11.1 code.</summary>
		protected internal static int TranslateDisconnectReasonCodeToErrorCode(int ReasonCode)
		{
			if (ReasonCode >= 1 && ReasonCode <= 15)
				return 100 + ReasonCode;
			return 100 + SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR;
		}

		#endregion

		#region userauth helpers

		/// <summary>
		/// The method names of USERAUTH_FAILURE: those of FAuthenticationTypes (publickey 2,
		/// password 4, hostbased 8, keyboard-interactive 16), comma separated; with aoCustom in the
		/// order of their priorities (highest first), otherwise in that order.
		/// </summary>
		protected internal byte[] SSH2FormatSupportedAuthTypes()
		{
			int[] types = new int[] { 2, 4, 8, 16 };
			string[] names = new string[] { "publickey", "password", "hostbased", "keyboard-interactive" };
			int[] order = new int[] { 0, 1, 2, 3 };
			if (FAuthOrder == TSBSSHAuthOrder.aoCustom)
				Array.Sort(order, (a, b) => GetAuthTypePriorities(types[a]) != GetAuthTypePriorities(types[b])
					? GetAuthTypePriorities(types[b]).CompareTo(GetAuthTypePriorities(types[a])) : a.CompareTo(b));
			string list = "";
			foreach (int i in order)
				if ((FAuthenticationTypes & types[i]) != 0)
					list += (list.Length > 0 ? "," : "") + names[i];
			return SBUtils.__Global.BytesOfString(list);
		}

		/// <summary>Keeps the first certificate of the client's accepted key (FPeerCert).</summary>
		protected internal void SavePeerCertificate(SBCustomCertStorage.TElMemoryCertStorage Storage)
		{
			if (Storage == null || Storage.Count == 0)
				return;
			object o = FPeerCert;
			SBUtils.__Global.FreeAndNil(ref o);
			FPeerCert = new TElX509Certificate(null);
			Storage[0].Clone(FPeerCert, false);
		}

		/// <summary>x509v3-ecdsa-sha2-* host-key number of a curve (24 + curve number), -1 if none.</summary>
		protected internal int SSHCurveIDToAlgID(int CurveID)
		{
			return (CurveID >= 0 && CurveID <= 12) ? 24 + CurveID : -1;
		}

		#endregion

		#region key exchange

		/// <summary>ECDH shared secret K: x coordinate of d * Q_C (FECDHParams.K).</summary>
		protected internal void SSH2KexECDHPower(byte[] QX, byte[] QY)
		{
			byte[] qc = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { new byte[] { 4 }, QX, QY });
			if (FECDHParams.CurveID >= 0 && FECDHParams.CurveID <= 2)
				FECDHParams.K = NistEcdhSecret(FECDHParams.CurveID, FECDHParams.D, FECDHParams.QX, FECDHParams.QY, qc);
			else
				FECDHParams.K = LibraryEcdhSecret(qc);
		}

		/// <summary>SSH_MSG_KEXDH_INIT of a fixed group (RFC 4253 8): e in, KEXDH_REPLY out.</summary>
		protected internal void SSH2ParseKexDHInit(byte[] Buffer, int Size)
		{
			if (!ReadDHValue(Buffer, Size, out byte[] e))
				return;
			try
			{
				SSH2KexDHGroupGenerate();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				KexFailed();
				return;
			}
			FinishServerDH(e, null, 31);
		}

		/// <summary>SSH_MSG_KEX_DH_GEX_INIT (RFC 4419 3): e in the group sent before, GEX_REPLY out.</summary>
		protected internal void SSH2ParseKexDHGexInit(byte[] Buffer, int Size)
		{
			if (!ReadDHValue(Buffer, Size, out byte[] e))
				return;
			try
			{
				SSH2KexGexDHGroupGenerate();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				KexFailed();
				return;
			}
			byte[] range = FOldGexUsed ? SBUtils.__Global.GetBytes32((uint)dhN)
				: SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetBytes32((uint)dhNMi), SBUtils.__Global.GetBytes32((uint)dhN), SBUtils.__Global.GetBytes32((uint)dhNMa) });
			byte[] group = SBUtils.__Global.SBConcatArrays(MPIntOf(FDHParams.P), MPIntOf(FDHParams.G));
			FinishServerDH(e, SBUtils.__Global.SBConcatArrays(range, group), 33);
		}

		private bool ReadDHValue(byte[] Buffer, int Size, out byte[] E)
		{
			E = null;
			int lr = 0;
			try
			{
				E = SBSSHUtils.__Global.ReadSSH2MPInt(Buffer, 1, Size, ref lr);
			}
			catch (Exception Ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, InternalObjectID))
					throw;
				DoError(6);
				CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
				return false;
			}
			return true;
		}

		private void KexFailed()
		{
			DoError(103);
			CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_KEY_EXCHANGE_FAILED, "Key exchange failed");
		}

		private static byte[] MPIntOf(SBMath.TLInt A)
		{
			byte[] tmp = new byte[A.Length * 4 + 8];
			int size = tmp.Length;
			SBUtils.__Global.LIntToPointer(A, ref tmp, ref size);
			return SBSSHUtils.__Global.WriteSSH2MPInt(tmp, size);
		}

		/// <summary>
		/// The server half of a DH exchange: e must lie in 1 &lt; e &lt; p-1; K = e^x mod p, H over
		/// V_C, V_S, I_C, I_S, K_S, [Gex], e, f, K; the session id is H of the first exchange; keys
		/// are derived and the reply (Reply: 31 or 33) carries K_S, f and the host key's signature.
		/// </summary>
		private void FinishServerDH(byte[] E, byte[] Gex, int Reply)
		{
			SBMath.TLInt ei, k, one, pm1;
			SBMath.__Global.LCreate(out ei);
			SBMath.__Global.LCreate(out k);
			SBMath.__Global.LCreate(out one);
			SBMath.__Global.LCreate(out pm1);
			try
			{
				int keyIdx;
				TElSSHKey hostKey;
				try
				{
					keyIdx = FindKeyByAlgorithm(PublicKeyAlgorithm);
					hostKey = KeyStorage[keyIdx];
				}
				catch (Exception Ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, InternalObjectID))
						throw;
					KexFailed();
					return;
				}
				if (E == null || E.Length == 0)
				{
					DoError(6);
					CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid DH value");
					return;
				}
				SBUtils.__Global.PointerToLInt(ref ei, E);
				SBMath.__Global.LSub(FDHParams.P, one, ref pm1);
				if (!SBMath.__Global.LGreater(ei, one) || !SBMath.__Global.LGreater(pm1, ei))
				{
					DoError(6);
					CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_PROTOCOL_ERROR, "Invalid DH value");
					return;
				}
				SSH2KexDHPower(ei, FDHParams.X, FDHParams.P, ref k);
				byte[] kmp = MPIntOf(k);
				byte[] f = MPIntOf(FDHParams.E);
				byte[] blob = GetKeyBlob(hostKey);
				byte[] h;
				SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(FSSH2Params.HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					foreach (byte[] field in new byte[][] {
						SBSSHUtils.__Global.WriteString(FHandshakeParams.ClientVersionString, false),
						SBSSHUtils.__Global.WriteString(FHandshakeParams.ServerVersionString, false),
						SBSSHUtils.__Global.WriteString(FHandshakeParams.ClientKexInit, false),
						SBSSHUtils.__Global.WriteString(FHandshakeParams.ServerKexInit, false),
						SBSSHUtils.__Global.WriteString(blob, false),
						Gex, SBSSHUtils.__Global.WriteSSH2MPInt(E, E.Length), f, kmp })
						if (field != null && field.Length > 0)
							hash.Update(field, 0, field.Length);
					h = hash.Finish();
				}
				finally
				{
					object o = hash;
					SBUtils.__Global.FreeAndNil(ref o);
				}
				if (FSSH2State != TSBSSHState.ssEstablished)
					FSSH2Params.SessionID = SBUtils.__Global.CloneArray(h);
				SSH2GenerateKeys(kmp, h, h.Length);
				byte[] sig = SSH2CalculateSignature(h, keyIdx);
				byte[] body = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {
					SBSSHUtils.__Global.WriteString(blob, false), f, SBSSHUtils.__Global.WriteString(sig, false) });
				FOutBuffer[5] = (byte)Reply;
				SBUtils.__Global.SBMove(body, 0, FOutBuffer, 6, body.Length);
				SSH2SendOnTransportLayer(1 + body.Length);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref ei);
				SBMath.__Global.LDestroy(ref k);
				SBMath.__Global.LDestroy(ref one);
				SBMath.__Global.LDestroy(ref pm1);
			}
		}

		#endregion

		#region channel messages

		private void SendChannelMessage(byte Msg, params byte[][] Parts)
		{
			byte[] body = SBUtils.__Global.SBConcatMultipleArrays(Parts);
			FOutBuffer[5] = Msg;
			SBUtils.__Global.SBMove(body, 0, FOutBuffer, 6, body.Length);
			SSH2SendOnTransportLayer(1 + body.Length);
		}

		private static byte[] U32(uint V)
		{
			return SBUtils.__Global.GetBytes32(V);
		}

		private byte[] Str(string S)
		{
			return SBSSHUtils.__Global.WriteString(EncodeString(S ?? ""), false);
		}

		private static byte[] Str(byte[] S)
		{
			return SBSSHUtils.__Global.WriteString(S ?? SBUtils.__Global.EmptyArray(), false);
		}

		protected internal void SSH2SendChannelWindowAdjust(uint Channel, uint BytesToAdd)
		{
			SendChannelMessage(93, U32(Channel), U32(BytesToAdd));
		}

		protected internal void SSH2SendChannelEOF(uint Channel)
		{
			SendChannelMessage(96, U32(Channel));
		}

		protected internal void SSH2SendChannelSuccess(uint Channel)
		{
			SendChannelMessage(99, U32(Channel));
		}

		protected internal void SSH2SendChannelFailure(uint Channel)
		{
			SendChannelMessage(100, U32(Channel));
		}

		/// <summary>"exit-status" channel request, want-reply false (RFC 4254 6.10).</summary>
		protected internal void SSH2SendChannelExitStatus(uint Channel, int ExitStatus)
		{
			SendChannelMessage(98, U32(Channel), Str((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_EXIT_STATUS), SBSSHUtils.__Global.WriteBoolean(false), U32((uint)ExitStatus));
		}

		/// <summary>"exit-signal": signal name without "SIG", core-dumped flag, message, language tag.</summary>
		protected internal void SSH2SendChannelExitSignal(uint Channel, string Signal, string Message, bool CoreDumped)
		{
			SendChannelMessage(98, U32(Channel), Str((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_EXIT_SIGNAL), SBSSHUtils.__Global.WriteBoolean(false),
				Str(Signal), SBSSHUtils.__Global.WriteBoolean(CoreDumped), Str(Message), Str(""));
		}

		/// <summary>
		/// CHANNEL_OPEN "forwarded-tcpip" (RFC 4254 7.2): sender channel, window, maximum packet,
		/// the connected address and port, the originator's address and port.
		/// </summary>
		protected internal void SSH2SendChannelOpenForwardedTcpIp(TElSSHServerTunnelConnection Conn, string Address, int Port, string SrcHost, int SrcPort)
		{
			SendChannelMessage(90, Str((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_FORWARDED_TCPIP), U32(Conn.LocalChannel), U32(Conn.WindowSize),
				U32((uint)Conn.MaxPacketSize), Str(Address), U32((uint)Port), Str(SrcHost), U32((uint)SrcPort));
		}

		/// <summary>CHANNEL_OPEN "x11" (RFC 4254 6.3.2): sender channel, window, maximum packet, originator.</summary>
		protected internal void SSH2SendChannelOpenX11(TElSSHServerTunnelConnection Conn, string OrigHost, int OrigPort)
		{
			SendChannelMessage(90, Str((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X11), U32(Conn.LocalChannel), U32(Conn.WindowSize),
				U32((uint)Conn.MaxPacketSize), Str(OrigHost), U32((uint)OrigPort));
		}

		/// <summary>Closes the channel's events, takes it out of the channel list and its tunnel, frees it.</summary>
		protected internal void SSH2DestroyChannel(TElSSHServerTunnelConnection Conn)
		{
			if (Conn == null)
				return;
			Conn.DoClose(Conn.CloseType);
			FChannels.Remove(Conn);
			if (Conn.Tunnel != null)
				Conn.Tunnel.RemoveConnection(Conn);
			object o = Conn;
			SBUtils.__Global.FreeAndNil(ref o);
		}

		/// <summary>
		/// "window-change" is a request of the client about its terminal (RFC 4254 6.7); a server
		/// has none to send, so nothing goes out.
		/// </summary>
		protected internal override void SendTerminalResize(uint RemoteChannel, int Cols, int Rows, int Width, int Height)
		{
		}

		#endregion
	}
}
