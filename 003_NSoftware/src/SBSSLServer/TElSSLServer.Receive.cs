using System;
using SBUtils;
using SBSSLCommon;
using SBSymmetricCrypto;

namespace SBSSLServer
{
	/// <summary>
	/// The server's receive side: record framing (TLS stream records, DTLS datagrams), opening of
	/// protected records (TLS 1.0-1.2 and TLS 1.3), ChangeCipherSpec, alerts, heartbeats,
	/// application data and the reassembly of handshake messages.
	/// </summary>
	public partial class TElSSLServer
	{
		/// <summary>Largest TLSCiphertext fragment (RFC 5246 6.2.3: 2^14 + 2048).</summary>
		private const int MaxRecordBody = 16384 + 2048;

		/// <summary>
		/// Called by DataAvailable once FInBufferNeeded bytes have come in: reads a record header,
		/// then asks for its body, then hands the complete record on.
		/// </summary>
		protected internal void AnalyzeBuffer()
		{
			if (FUseDTLS)
			{
				DTLSAnalyzeDatagram();
				return;
			}
			while (!FError)
			{
				if (FReceiveState == TSBReceiveState.rsRecordHeaderWanted || FReceiveState == TSBReceiveState.rsOneByteWanted)
				{
					if (FInBufferIndex < 5)
					{
						FInBufferNeeded = 5 - FInBufferIndex;
						return;
					}
					int Len = (FInBuffer[3] << 8) | FInBuffer[4];
					if (FInBuffer[0] < 20 || FInBuffer[0] > 24 || FInBuffer[1] != 3)
					{
						// not a TLS record (e.g. an SSL 2.0 hello): no protocol this server speaks
						FatalAlert(TSBAlertDescription.adProtocolVersion);
						return;
					}
					if (Len > MaxRecordBody)
					{
						FatalAlert(TSBAlertDescription.adRecordOverflow);
						return;
					}
					if ((FInBuffer != null ? FInBuffer.Length : 0) < 5 + Len)
						SBUtils.__Global.SetLength(ref FInBuffer, 5 + Len);
					FRecordContentType = FInBuffer[0];
					FReceiveState = TSBReceiveState.rsRecordWanted;
				}
				int BodyLen = (FInBuffer[3] << 8) | FInBuffer[4];
				if (FInBufferIndex < 5 + BodyLen)
				{
					FInBufferNeeded = 5 + BodyLen - FInBufferIndex;
					return;
				}
				byte[] Body = SBUtils.__Global.CloneArray(FInBuffer, 5, BodyLen);
				FInBufferIndex = 0;
				FInBufferNeeded = 5;
				FReceiveState = TSBReceiveState.rsRecordHeaderWanted;
				TLS1ParseOnRecordLayer(FRecordContentType, Body, 0, 0);
				return;
			}
		}

		/// <summary>Every DTLS record (13-byte header, RFC 6347 4.1) of the datagram in FInBuffer.</summary>
		private void DTLSAnalyzeDatagram()
		{
			int Pos = 0;
			while (!FError && FInBufferIndex - Pos >= 13)
			{
				byte Type = FInBuffer[Pos];
				int Epoch = (FInBuffer[Pos + 3] << 8) | FInBuffer[Pos + 4];
				long Seq = 0;
				for (int i = 5; i < 11; i++)
					Seq = (Seq << 8) | FInBuffer[Pos + i];
				int Len = (FInBuffer[Pos + 11] << 8) | FInBuffer[Pos + 12];
				if (Pos + 13 + Len > FInBufferIndex)
					break;
				byte[] Body = SBUtils.__Global.CloneArray(FInBuffer, Pos + 13, Len);
				Pos += 13 + Len;
				// records of an older epoch (retransmissions) or not yet keyed are dropped (RFC 6347 4.1)
				if (Epoch != FTLS1ClientEpoch)
					continue;
				TLS1ParseOnRecordLayer(Type, Body, Epoch, Seq);
			}
			FInBufferIndex = 0;
		}

		private void FatalAlert(TSBAlertDescription Alert)
		{
			SSLSendAlertAndClose(2, SBSSLCommon.__Global.ConvertAlertDescriptionToSSLError(Alert), true, false, true);
		}

		/// <summary>One received record: opened if protected, then dispatched by content type.</summary>
		protected internal void TLS1ParseOnRecordLayer(byte ContentType, byte[] Body, int Epoch, long SeqNum)
		{
			int Type = ContentType;
			byte[] Data = Body;
			if (FVersion == SBSSLConstants.__Global.sbTLS13 && !FUseDTLS && FInputCrypto != null && ContentType == 23)
			{
				int RealLen = 0;
				if (!TLS13DecryptRecord(ref Data, 0, Data.Length, ref Type, ref RealLen))
				{
					FatalAlert(TSBAlertDescription.adBadRecordMac);
					return;
				}
				SBUtils.__Global.SetLength(ref Data, RealLen);
			}
			else if (FVersion == SBSSLConstants.__Global.sbTLS13 && !FUseDTLS && ContentType == 20)
			{
				// middlebox-compatibility ChangeCipherSpec (RFC 8446 D.4): dropped
				return;
			}
			else if (FTLS1InputActive && ContentType != 20 || (FTLS1InputActive && FUseDTLS))
			{
				Data = (FVersion == SBSSLConstants.__Global.sbSSL3) ? SSL3OpenRecord(ContentType, Body) : TLS1OpenRecord(ContentType, Body, FUseDTLS ? SeqNum : FClientSeqNum, Epoch);
				if (Data == null)
				{
					FatalAlert(TSBAlertDescription.adBadRecordMac);
					return;
				}
				FClientSeqNum++;
			}
			else if (!FUseDTLS)
				FClientSeqNum++;
			switch (Type)
			{
				case 20:
					if (FUseDTLS)
						DTLSParseOnChangeCipherSpecLayer(Data, 0, Data.Length);
					else
						TLS1ParseOnChangeCipherSpecLayer(Data);
					break;
				case 21:
					TLS1ParseOnAlertLayer(Data);
					break;
				case 22:
					TLS1ParseOnHandshakeLayer(Data, 0, Data.Length);
					break;
				case 23:
					if (FServerState != TSBServerState.ssApplicationDataTransfer && !FRenegotiating)
					{
						FatalAlert(TSBAlertDescription.adUnexpectedMessage);
						return;
					}
					DoData(Data, 0, Data.Length);
					break;
				case 24:
					if (FUseDTLS)
						DTLSParseOnHeartbeatLayer(Data, 0, Data.Length);
					else
						TLS1ParseOnHeartbeatLayer(Data, 0, Data.Length);
					break;
				default:
					FatalAlert(TSBAlertDescription.adUnexpectedMessage);
					break;
			}
		}

		/// <summary>
		/// Opens a TLS 1.0-1.2 record (RFC 5246 6.2.3): AEAD with the client's write IV, or decrypt,
		/// strip the padding and check the MAC. Null when the record does not verify.
		/// </summary>
		protected internal byte[] TLS1OpenRecord(byte ContentType, byte[] Body, long SeqNum, int Epoch)
		{
			TSSLCipherSuite Suite = FTLS1SecureParams.CipherSuite;
			byte Major, Minor;
			RecordVersion(out Major, out Minor);
			byte[] SeqBytes = SeqNumBytes(SeqNum, Epoch);
			int Len = (Body != null) ? Body.Length : 0;
			if (Suite.AEADCipher)
			{
				int Explicit;
				byte[] Nonce = TLS1AEADNonce(Suite.EncryptAlgorithm, FTLS1SecureParams.ClientWriteIV, SeqBytes, out Explicit);
				if (Len < Explicit + TLS1AEADTagSize(Suite.EncryptAlgorithm))
					return null;
				if (Explicit > 0)
					SBUtils.__Global.SBMove(Body, 0, Nonce, 4, Explicit);
				int PlainLen = Len - Explicit - TLS1AEADTagSize(Suite.EncryptAlgorithm);
				byte[] Aad = SBUtils.__Global.SBConcatArrays(SeqBytes, new byte[] { ContentType, Major, Minor, (byte)(PlainLen >> 8), (byte)PlainLen });
				return TLS1AEADOpen(FInputCrypto, Suite.EncryptAlgorithm, Nonce, Aad, Body, Explicit, Len - Explicit);
			}
			byte[] Plain = Body;
			int BlockSize = Suite.BlockSize;
			if (Suite.EncryptAlgorithm != TSBEncryptAlgorithm.eaNULL && FInputCrypto != null)
			{
				if (BlockSize > 0 && (Len == 0 || Len % BlockSize != 0))
					return null;
				Plain = new byte[Len + 16];
				int OutLen = Plain.Length;
				FInputCrypto.DecryptUpdate(Body, 0, Len, ref Plain, 0, ref OutLen);
				SBUtils.__Global.SetLength(ref Plain, OutLen);
			}
			int Start = (BlockSize > 0 && FVersion != SBSSLConstants.__Global.sbTLS1) ? BlockSize : 0;
			int End = Plain.Length;
			bool Ok = true;
			if (BlockSize > 0)
			{
				int Pad = (End > 0) ? Plain[End - 1] : 0;
				if (End - Start < Pad + 1 + Suite.HashSize)
					return null;
				for (int i = End - Pad - 1; i < End; i++)
					Ok &= Plain[i] == Pad;
				End -= Pad + 1;
			}
			int MacLen = Suite.HashSize;
			if (End - Start < MacLen)
				return null;
			int DataLen = End - Start - MacLen;
			if (MacLen > 0)
			{
				byte[] Mac = TLS1RecordMAC(FTLS1SecureParams.ClientWriteMACSecret, Suite.DigestAlgorithm, SeqBytes, ContentType, Major, Minor, Plain, Start, DataLen);
				for (int i = 0; i < MacLen; i++)
					Ok &= Mac[i] == Plain[Start + DataLen + i];
			}
			return Ok ? SBUtils.__Global.CloneArray(Plain, Start, DataLen) : null;
		}

		/// <summary>Opens an SSL 3.0 record: decrypt in place, then the record MAC with padding (SSL3VerifyMAC).</summary>
		protected internal byte[] SSL3OpenRecord(byte ContentType, byte[] Body)
		{
			int Len = (Body != null) ? Body.Length : 0;
			byte[] Buf = SBUtils.__Global.CloneArray(Body, 0, Len);
			if (FSSL3SecureParams.CipherSuite.EncryptAlgorithm != TSBEncryptAlgorithm.eaNULL)
				SSL3Decrypt(ref Buf, 0, Len);
			if (!SSL3VerifyMAC(Buf, 0, Len, ContentType))
				return null;
			int MacLen = FSSL3SecureParams.CipherSuite.HashSize;
			int Pad = (FSSL3SecureParams.CipherSuite.IVSize > 0) ? Buf[Len - 1] + 1 : 0;
			return SBUtils.__Global.CloneArray(Buf, 0, Math.Max(0, Len - MacLen - Pad));
		}

		/// <summary>
		/// The client's ChangeCipherSpec (a single byte 1): its keys take over the read side, the
		/// sequence number restarts at 0.
		/// </summary>
		protected internal void TLS1ParseOnChangeCipherSpecLayer(byte[] Data)
		{
			if (Data == null || Data.Length != 1 || Data[0] != 1 || FInputCrypto == null || FTLS1InputActive && !FRenegotiating)
			{
				FatalAlert(TSBAlertDescription.adUnexpectedMessage);
				return;
			}
			FTLS1InputActive = true;
			FClientSeqNum = 0;
			FServerState = TSBServerState.ssClientChangeCipherSpecReceived;
		}

		/// <summary>A received alert: close_notify closes, a fatal alert reports a remote error and closes.</summary>
		protected internal void TLS1ParseOnAlertLayer(byte[] Data)
		{
			if (Data == null || Data.Length < 2)
			{
				FatalAlert(TSBAlertDescription.adDecodeError);
				return;
			}
			TSBAlertDescription Alert = SBSSLCommon.__Global.ConvertSSLError(Data[1]);
			if (Alert == TSBAlertDescription.adCloseNotify)
			{
				if (FActive && !FError)
				{
					try
					{
						if (FVersion == SBSSLConstants.__Global.sbSSL3)
							SSL3SendServerAlert(1, 0);
						else
							TLS1SendServerAlert(1, 0);
					}
					catch (Exception)
					{
						// the peer may already be gone
					}
				}
				DoCloseConnection(TSBCloseReason.crClose);
			}
			else if (Data[0] == 2 || FVersion == SBSSLConstants.__Global.sbTLS13)
			{
				FError = true;
				DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(Alert), true, true);
				DoCloseConnection(TSBCloseReason.crError);
			}
			else
				DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(Alert), false, true);
		}

		/// <summary>
		/// Heartbeat (RFC 6520): a request is answered with its payload when responses are allowed;
		/// a response matching our last request raises OnKeepAliveResponse.
		/// </summary>
		protected internal void TLS1ParseOnHeartbeatLayer(byte[] Buffer, int StartIndex, int Size)
		{
			if (Size < 3)
				return;
			int PayloadLen = (Buffer[StartIndex + 1] << 8) | Buffer[StartIndex + 2];
			// RFC 6520 4: a message whose payload_length is too large is discarded silently
			if (3 + PayloadLen + 16 > Size)
				return;
			byte[] Payload = SBUtils.__Global.CloneArray(Buffer, StartIndex + 3, PayloadLen);
			if (Buffer[StartIndex] == 1)
			{
				if (!FHeartbeatAllowResponse)
					return;
				byte[] Resp = CreateHeartbeatResponse(Payload);
				if (FVersion == SBSSLConstants.__Global.sbTLS13 && !FUseDTLS)
					TLS13SendEncrypted(24, Resp, 0, Resp.Length);
				else
					TLS1SendEncrypted(24, Resp, 0, Resp.Length, FTLS1ServerEpoch);
			}
			else if (Buffer[StartIndex] == 2 && FHeartbeatPayload != null && SBUtils.__Global.CompareContent(Payload, FHeartbeatPayload))
			{
				FHeartbeatPayload = null;
				if (FOnKeepAliveResponse != null)
					FOnKeepAliveResponse(this);
			}
		}

		/// <summary>
		/// Handshake records: the bytes are gathered (a message may span records, a record may hold
		/// several) and each complete message is processed.
		/// </summary>
		protected internal void TLS1ParseOnHandshakeLayer(byte[] Buffer, int StartIndex, int Len)
		{
			int Old = (FHandshakeSpool != null) ? FHandshakeSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FHandshakeSpool, Old + Len);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FHandshakeSpool, Old, Len);
			int HdrLen = FUseDTLS ? 12 : 4;
			while (!FError && FHandshakeSpool != null && FHandshakeSpool.Length >= HdrLen)
			{
				int MsgLen = (FHandshakeSpool[1] << 16) | (FHandshakeSpool[2] << 8) | FHandshakeSpool[3];
				if (MsgLen > 0x20000)
				{
					FatalAlert(TSBAlertDescription.adDecodeError);
					return;
				}
				if (FHandshakeSpool.Length < HdrLen + MsgLen)
					return;
				byte[] Msg = SBUtils.__Global.CloneArray(FHandshakeSpool, 0, HdrLen + MsgLen);
				FHandshakeSpool = SBUtils.__Global.CloneArray(FHandshakeSpool, HdrLen + MsgLen, FHandshakeSpool.Length - HdrLen - MsgLen);
				if (FUseDTLS)
				{
					FDTLSIncomingFlight.Add(new TElDTLSFlightItem(Msg[0], MsgLen, (Msg[4] << 8) | Msg[5], 0, MsgLen, Msg, HdrLen));
					DTLSAttemptProcessFlight();
				}
				else
					TLS1ProcessHandshakeMessage(Msg[0], Msg, HdrLen);
			}
		}

		/// <summary>
		/// Processes the gathered DTLS flight in order: handshake messages in message_seq order
		/// and ChangeCipherSpec where it stands.
		/// </summary>
		protected internal void DTLSAttemptProcessFlight()
		{
			while (!FError && FDTLSIncomingFlight.Count > 0)
			{
				TElDTLSFlightItem Item = (TElDTLSFlightItem)FDTLSIncomingFlight[0];
				if (Item.ContentType == TSSL3ContentType.ctChangeCipherSpec)
				{
					FDTLSIncomingFlight.RemoveAt(0);
					TLS1ParseOnChangeCipherSpecLayer(new byte[] { 1 });
					FTLS1ClientEpoch++;
					continue;
				}
				if (Item.MessageSeq <= FDTLSIncomingHandshakeMessageSeq)
				{
					// a retransmitted message already processed
					FDTLSIncomingFlight.RemoveAt(0);
					continue;
				}
				if (Item.MessageSeq != FDTLSIncomingHandshakeMessageSeq + 1)
					return;
				FDTLSIncomingFlight.RemoveAt(0);
				FDTLSIncomingHandshakeMessageSeq = Item.MessageSeq;
				byte[] Data = Item.Data;
				byte[] Msg = new byte[12 + Data.Length];
				Msg[0] = (byte)Item.HandshakeType;
				Msg[1] = Msg[9] = (byte)(Data.Length >> 16);
				Msg[2] = Msg[10] = (byte)(Data.Length >> 8);
				Msg[3] = Msg[11] = (byte)Data.Length;
				Msg[4] = (byte)(Item.MessageSeq >> 8);
				Msg[5] = (byte)Item.MessageSeq;
				SBUtils.__Global.SBMove(Data, 0, Msg, 12, Data.Length);
				TLS1ProcessHandshakeMessage(Msg[0], Msg, 12);
			}
		}
	}
}
