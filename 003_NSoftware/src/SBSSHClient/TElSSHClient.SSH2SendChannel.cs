/*
 * Builds SSH2 connection-layer messages for channels and global requests, and sends them. Each
 * sender puts the message ID in FOutBuffer[5] and copies the payload in from offset 6. It then
 * calls SSH2SendOnTransportLayer with the payload length plus one for the ID byte. Payload fields
 * are built as separate arrays, joined, and released before the copy. Tunnel data is split into
 * chunks sized to the peer's packet limit, and the chunks are wrapped in a packet batch.
 * Destroying a channel removes it from FChannels and its tunnel, and may close the whole
 * connection.
 */
using System;
using SBConstants;
using SBUtils;
using SBSSHCommon;
using SBSSHConstants;
using System.Security;
using System.Collections.Generic;
using SBSSHTunnel;

namespace SBSSHClient
{
	public partial class TElSSHClient : TElSSHClass
	{
		// ============================================================================
		// ============================================================================
		// SSH2-specific protocol, related to a certain channel
		// ============================================================================
		// ============================================================================
		//
		// Sends a SSH2_MSG_CHANNEL_OPEN_CONFIRMATION to the server
		//
		protected internal void SSH2SendChannelOpenConfirmation(uint RemoteChannel, uint LocalChannel, int WinSize, int MaxPacketSize)
		{
			{
				// The debug text is formatted only when a dumper exists and its level is not none,
				// so normal sends skip the string work.
				if (SBDumper.Unit.Dumper != null && !SBDumper.Unit.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.Unit.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelOpenConfirmation", $"Remote channel: {SBStrUtils.Unit.IntToStr(RemoteChannel)}, Local channel:{SBStrUtils.Unit.IntToStr(LocalChannel)}, Window: {SBStrUtils.Unit.IntToStr(WinSize)}, Packet size: {SBStrUtils.Unit.IntToStr(MaxPacketSize)}");
			};
			// 91 is the channel open confirmation message ID. Bytes 0 to 4 stay free for the
			// packet length and padding length that the transport layer fills in.
			FOutBuffer[5] = 91;
			byte[] RemChannel = SBUtils.Unit.GetBytes32(RemoteChannel);
			byte[] LocChannel = SBUtils.Unit.GetBytes32(LocalChannel);
			byte[] WS = SBUtils.Unit.GetBytes32((uint)WinSize);
			byte[] PS = SBUtils.Unit.GetBytes32((uint)MaxPacketSize);
			byte[] Buf = SBUtils.Unit.SBConcatMultipleArrays(RemChannel, LocChannel, WS, PS);
			SBUtils.Unit.ReleaseArray(ref RemChannel);
			SBUtils.Unit.ReleaseArray(ref LocChannel);
			SBUtils.Unit.ReleaseArray(ref WS);
			SBUtils.Unit.ReleaseArray(ref PS);
			// A null join result counts as zero bytes. Four 32-bit fields give Count 16, so 17
			// bytes are sent including the ID.
			int Count = (Buf != null) ? Buf.Length : 0;
			SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, Count);
			SBUtils.Unit.ReleaseArray(ref Buf);
			SSH2SendOnTransportLayer(1 + Count);
		}

		//
		// Sends a SSH2_MSG_CHANNEL_OPEN_FAILURE to the server
		//
		protected internal void SSH2SendChannelOpenFailure(uint RemoteChannel, int ReasonCode, byte[] Comment, byte[] LanguageTag)
		{
			{
				if (SBDumper.Unit.Dumper != null && !SBDumper.Unit.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.Unit.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelOpenFailure", $"Remote channel: {SBStrUtils.Unit.IntToStr(RemoteChannel)}, Reason code: {SBStrUtils.Unit.IntToStr(ReasonCode)}, Comment: {SBStrUtils.Unit.UTF8ToStr(Comment)}");
			};
			// 92 is the open failure ID. Comment and LanguageTag go through WriteString, unlike
			// the fixed 32-bit fields around them, so their length varies.
			FOutBuffer[5] = 92;
			byte[] RemChannel = SBUtils.Unit.GetBytes32(RemoteChannel);
			byte[] ReasCode = SBUtils.Unit.GetBytes32((uint)ReasonCode);
			byte[] Com = SBSSHUtils.Unit.WriteString(Comment, false);
			byte[] Tag = SBSSHUtils.Unit.WriteString(LanguageTag, false);
			byte[] Buf = SBUtils.Unit.SBConcatMultipleArrays(RemChannel, ReasCode, Com, Tag);
			SBUtils.Unit.ReleaseArray(ref RemChannel);
			SBUtils.Unit.ReleaseArray(ref ReasCode);
			SBUtils.Unit.ReleaseArray(ref Com);
			SBUtils.Unit.ReleaseArray(ref Tag);
			int Count = (Buf != null) ? Buf.Length : 0;
			SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, Count);
			SBUtils.Unit.ReleaseArray(ref Buf);
			SSH2SendOnTransportLayer(1 + Count);
		}

		protected internal void SSH2SendChannelEOF(uint RemoteChannel)
		{
			// 96 is channel EOF, which carries only the recipient channel. That gives 4 payload
			// bytes, and 5 are sent with the ID.
			FOutBuffer[5] = 96;
			byte[] Buf = SBUtils.Unit.GetBytes32(RemoteChannel);
			SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, 4);
			SBUtils.Unit.ReleaseArray(ref Buf);
			SSH2SendOnTransportLayer(5);
		}

		protected internal void SSH2SendChannelWindowAdjust(uint RemoteChannel, uint WinSize)
		{
			// 93 is window adjust, with two 32-bit fields making 8 fixed bytes, so 9 bytes are
			// sent.
			FOutBuffer[5] = 93;
			byte[] RC = SBUtils.Unit.GetBytes32(RemoteChannel);
			byte[] WS = SBUtils.Unit.GetBytes32(WinSize);
			byte[] Buf = SBUtils.Unit.SBConcatArrays(RC, WS);
			SBUtils.Unit.ReleaseArray(ref RC);
			SBUtils.Unit.ReleaseArray(ref WS);
			SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, 8);
			SBUtils.Unit.ReleaseArray(ref Buf);
			SSH2SendOnTransportLayer(9);
		}

		protected internal void SSH2SendChannelRequestWindowChange(uint RemoteChannel, int Cols, int Rows, int Width, int Height)
		{
			// 98 is a channel request. After the channel, it holds the window-change request name
			// and a false want-reply flag, so no answer is requested. Then come columns, rows,
			// width and height, each as 32 bits.
			FOutBuffer[5] = 98;
			byte[] RC = SBUtils.Unit.GetBytes32(RemoteChannel);
			byte[] RT = SBSSHUtils.Unit.WriteString((byte[])SBSSHConstants.Unit.SSH_CONST_BUF_WINDOW_CHANGE, false);
			byte[] WR = SBSSHUtils.Unit.WriteBoolean(false);
			byte[] C = SBUtils.Unit.GetBytes32((uint)Cols);
			byte[] R = SBUtils.Unit.GetBytes32((uint)Rows);
			byte[] WD = SBUtils.Unit.GetBytes32((uint)Width);
			byte[] H = SBUtils.Unit.GetBytes32((uint)Height);
			byte[] Buf = SBUtils.Unit.SBConcatMultipleArrays(RC, RT, WR, C, R, WD, H);
			SBUtils.Unit.ReleaseArray(ref RC);
			SBUtils.Unit.ReleaseArray(ref RT);
			SBUtils.Unit.ReleaseArray(ref WR);
			SBUtils.Unit.ReleaseArray(ref C);
			SBUtils.Unit.ReleaseArray(ref R);
			SBUtils.Unit.ReleaseArray(ref WD);
			SBUtils.Unit.ReleaseArray(ref H);
			int Count = (Buf != null) ? Buf.Length : 0;
			SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, Count);
			SBUtils.Unit.ReleaseArray(ref Buf);
			SSH2SendOnTransportLayer(1 + Count);
		}

		// ============================================================================
		// ============================================================================
		// SSH2-specific protocol, related to a whole connection and not a certain channel
		// ============================================================================
		// ============================================================================
		protected internal void SSH2SendGlobalRequestTcpIpForward(byte[] Addr, ushort Port)
		{
			// 80 is a global request. Want-reply is true here, so the server is asked to report
			// success or failure. The ushort port is widened to a 32-bit field.
			FOutBuffer[5] = 80;
			byte[] RT = SBSSHUtils.Unit.WriteString((byte[])SBSSHConstants.Unit.SSH_CONST_BUF_TCPIP_FORWARD, false);
			byte[] WR = SBSSHUtils.Unit.WriteBoolean(true);
			byte[] A = SBSSHUtils.Unit.WriteString(Addr, false);
			byte[] P = SBUtils.Unit.GetBytes32((uint)Port);
			byte[] Buf = SBUtils.Unit.SBConcatMultipleArrays(RT, WR, A, P);
			SBUtils.Unit.ReleaseArray(ref RT);
			SBUtils.Unit.ReleaseArray(ref WR);
			SBUtils.Unit.ReleaseArray(ref A);
			SBUtils.Unit.ReleaseArray(ref P);
			int Count = (Buf != null) ? Buf.Length : 0;
			SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, Count);
			SBUtils.Unit.ReleaseArray(ref Buf);
			SSH2SendOnTransportLayer(1 + Count);
		}

		protected internal void SSH2SendGlobalRequestCancelTcpIpForward(byte[] Addr, ushort Port)
		{
			// This uses the same layout as SSH2SendGlobalRequestTcpIpForward; only the
			// request-name constant differs.
			FOutBuffer[5] = 80;
			byte[] RT = SBSSHUtils.Unit.WriteString((byte[])SBSSHConstants.Unit.SSH_CONST_BUF_CANCEL_TCPIP_FORWARD, false);
			byte[] WR = SBSSHUtils.Unit.WriteBoolean(true);
			byte[] A = SBSSHUtils.Unit.WriteString(Addr, false);
			byte[] P = SBUtils.Unit.GetBytes32((uint)Port);
			byte[] Buf = SBUtils.Unit.SBConcatMultipleArrays(RT, WR, A, P);
			SBUtils.Unit.ReleaseArray(ref RT);
			SBUtils.Unit.ReleaseArray(ref WR);
			SBUtils.Unit.ReleaseArray(ref A);
			SBUtils.Unit.ReleaseArray(ref P);
			int Count = (Buf != null) ? Buf.Length : 0;
			SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, Count);
			SBUtils.Unit.ReleaseArray(ref Buf);
			SSH2SendOnTransportLayer(1 + Count);
		}

		protected internal void SSH2DestroyChannel(TElSSHClientTunnelConnection Conn, bool KeepConnection = false)
		{
			if (Conn != null)
			{
				// DoClose runs before the connection is removed from FChannels and from its
				// tunnel, so it still sees the channel registered.
				Conn.DoClose(Conn.CloseType);
				FChannels.Remove(Conn);
				Conn.Tunnel.RemoveConnection(Conn);
				object tmpConn = Conn;
				SBUtils.Unit.FreeAndNil(ref tmpConn);
				Conn = (TElSSHClientTunnelConnection)tmpConn;
			}

			// This check also runs when Conn is null. The connection closes only if
			// FCloseIfNoActiveTunnels is set, no channels remain, and the caller did not pass
			// KeepConnection.
			if (FCloseIfNoActiveTunnels && (FChannels.Count == 0) && !KeepConnection)
				DoCloseConnection();
		}

		protected internal void SSH2StartClientAuthentication()
		{
			// The key index and attempt counter start again from zero. The enabled-type mask has
			// all 32 bits set, and the exchange then begins with the "none" request.
			FSSH2LastKeyIndex = 0;
			FSSH2EnabledAuthTypes = uint.MaxValue;
			FAuthAttemptsDone = 0;
			SSH2SendUserauthRequestNone();
		}

		protected internal void SSH2SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size)
		{
			// The channel lookup must find a connection whenever Size is positive, because the
			// loop reads Conn.MaxPacketSize.
			TElSSHClientTunnelConnection Conn = SSH1GetTunnelConnectionByRemoteChannel(RemoteChannel);
			int Cnt = 0;

			// All chunks of one call go between SSH2BeginPacketBatch and SSH2EndPacketBatch. When
			// Size is zero or less, the batch still opens and closes with nothing sent.
			SSH2BeginPacketBatch();

			while (Size > 0)
			{
				// counting SSH packet overhead
				// ssh channel data message header: msgid(1)+rchan(4)+datastrlen(4)
				// ssh packet header: packetlen(4)+padlen(1)
				// packet padding: max 16
				// hmac: max 20
				// 128 bytes are reserved

				Cnt = (int)SBUtils.Unit.Min(Conn.MaxPacketSize, Size);
				// Example: MaxPacketSize 32768 and Size 100000 give min(32768,100000)=32768, then
				// min(32768,32640)=32640. The chunks are 32640, 32640, 32640 and 2080. For Tectia
				// peers the chunk is further capped at 34000.
				Cnt = (int)SBUtils.Unit.Min(Cnt, Conn.MaxPacketSize - 128);
				if (FIsTectia)
					Cnt = (int)SBUtils.Unit.Min(34000, Cnt);

				Cnt = (int)SBUtils.Unit.Min(Cnt, 131944); // actually max effective packet out size

				// 94 is channel data. Bytes 6 to 13 hold the channel and the data length, and the
				// data starts at byte 14, so 9 + Cnt bytes are sent.
				FOutBuffer[5] = 94;

				byte[] RC = SBUtils.Unit.GetBytes32(RemoteChannel);
				byte[] LS = SBUtils.Unit.GetBytes32((uint)Cnt);
				byte[] Buf = SBUtils.Unit.SBConcatArrays(RC, LS);
				SBUtils.Unit.ReleaseArray(ref RC);
				SBUtils.Unit.ReleaseArray(ref LS);

				SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, 8);
				SBUtils.Unit.SBMove(Buffer, Offset, FOutBuffer, 14, Cnt);
				SBUtils.Unit.ReleaseArray(ref Buf);
				SSH2SendOnTransportLayer(9 + Cnt);
				// Offset and Size advance by the bytes sent, so the loop ends exactly when Size
				// reaches zero.
				Offset += Cnt;
				Size -= Cnt;
			}

			SSH2EndPacketBatch();
		}

		protected internal void SSH2SendTunnelData2(uint RemoteChannel, byte[] Buffer1, int Offset1, int Size1,
			byte[] Buffer2, int Offset2, int Size2)
		{
			// Buffer1 and Buffer2 are sent as one continuous stream, so the chunk sizes match a
			// single buffer of Size1 + Size2 bytes.
			TElSSHClientTunnelConnection Conn = SSH1GetTunnelConnectionByRemoteChannel(RemoteChannel);

			SSH2BeginPacketBatch();

			while (Size1 + Size2 > 0)
			{
				// counting SSH packet overhead
				// ssh channel data message header: msgid(1)+rchan(4)+datastrlen(4)
				// ssh packet header: packetlen(4)+padlen(1)
				// packet padding: max 16
				// hmac: max 20
				// 128 bytes are reserved

				int Cnt = (int)SBUtils.Unit.Min(Conn.MaxPacketSize, Size1 + Size2);
				Cnt = (int)SBUtils.Unit.Min(Cnt, Conn.MaxPacketSize - 128);
				if (FIsTectia)
					Cnt = (int)SBUtils.Unit.Min(34000, Cnt);

				Cnt = (int)SBUtils.Unit.Min(Cnt, 131944); // actually max effective packet out size

				FOutBuffer[5] = 94;

				byte[] RC = SBUtils.Unit.GetBytes32(RemoteChannel);
				byte[] LS = SBUtils.Unit.GetBytes32((uint)Cnt);
				byte[] Buf = SBUtils.Unit.SBConcatArrays(RC, LS);
				SBUtils.Unit.ReleaseArray(ref RC);
				SBUtils.Unit.ReleaseArray(ref LS);

				// Each chunk is filled from Buffer1 first, and Buffer2 fills the rest. Example:
				// Size1=100, Size2=50000 and Cnt=32640 give MinCount1=100 and MinCount2=32540. On
				// the next pass Size1 is 0, so the chunk comes only from Buffer2.
				int MinCount1 = (int)SBUtils.Unit.Min(Size1, Cnt);
				int MinCount2 = (int)SBUtils.Unit.Min(Size2, Cnt - MinCount1);

				SBUtils.Unit.SBMove(Buf, 0, FOutBuffer, 6, 8);

				// A part that contributes zero bytes is not copied, so an exhausted buffer is
				// never read.
				if (MinCount1 > 0)
					SBUtils.Unit.SBMove(Buffer1, Offset1, FOutBuffer, 14, MinCount1);

				if (MinCount2 > 0)
					SBUtils.Unit.SBMove(Buffer2, Offset2, FOutBuffer, 14 + MinCount1, MinCount2);

				SBUtils.Unit.ReleaseArray(ref Buf);
				SSH2SendOnTransportLayer(9 + Cnt);

				Offset1 += MinCount1;
				Offset2 += MinCount2;
				Size1 -= MinCount1;
				Size2 -= MinCount2;
			}

			SSH2EndPacketBatch();
		}

		protected internal void SSH2SendEnvironment(uint RemoteChannel, SBStringList.TElStringList Environment)
		{
			byte[] vn = null;
			byte[] vv = null;

			try
			{
				// One environment channel request is sent per list entry, in list order.
				for (int Cnt = 0; Cnt <= Environment.Count - 1; Cnt++)
				{
					vn = EncodeString(Environment.Name(Cnt));
					// The value is looked up by the entry's name. If a name appears twice, both
					// requests carry whatever value the lookup returns for that name.
					vv = EncodeString(Environment.Value(Environment.Name(Cnt)));
					SSH2SendChannelRequestEnv(RemoteChannel, vn, vv);
				}
			}
			finally
			{
				// The finally block releases the pair from the last iteration, including when
				// SSH2SendChannelRequestEnv throws.
				SBUtils.Unit.ReleaseArray(ref vn);
				SBUtils.Unit.ReleaseArray(ref vv);
			}
		}

	}
}
