/*
 * Handles the SSH2 messages that concern channels, global-request replies and the choice of the
 * next authentication method, and frames and sends every outgoing SSH2 packet. Each parser reads
 * fields from Buffer starting at offset 1, since byte 0 holds the message type. It finds the
 * connection through SSH1GetTunnelConnectionByLocalChannel, and on a malformed field it usually
 * calls DoError(6) and CloseByError, which ends the whole session. Outgoing messages place their
 * type byte at FOutBuffer[5] and their payload after it, then call SSH2SendOnTransportLayer, which
 * fills in the length and padding header in front. Shared state includes FChannels, FTunnelList,
 * the per-connection window counters and the FIFO FRequestedRemoteForwardings, whose entries are
 * paired in order with the server's success and failure replies.
 */
using System;

namespace SBSSHClient
{
	public partial class TElSSHClient : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Reads channel, data type and data length at offsets 1, 5 and 9, with the data starting
		/// at 13. It charges the length against the local window, tops the window up when it gets
		/// low, then hands a copy of the data to the connection.
		/// </summary>
		protected internal void SSH2ParseServerChannelExtendedData(byte[] Buffer, int Size)
		{
			uint Channel;
			uint DataType;
			uint dataLength;
			TElSSHClientTunnelConnection Conn;
			byte[] ReceivedData = null;
			try
			{
				Channel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				// When DefaultExceptionHandler returns true the exception is rethrown. Otherwise
				// it is treated as a malformed packet, and the session is closed.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				DoError(6);
				CloseByError("Invalid packet");

				return; // do not need other actions to close connection
			}

			// An unknown local channel is a protocol error here, so the whole session is closed
			// and not just the packet dropped.
			Conn = SSH1GetTunnelConnectionByLocalChannel(Channel);
			if (Conn == null)
			{
				DoError(6);
				CloseByError("Invalid packet");

				return; // do not need other actions to close connection
			}
			try
			{
				DataType = SBSSHUtils.__Global.ReadLength(Buffer, 1 + 4, Size);
				dataLength = SBSSHUtils.__Global.ReadLength(Buffer, 1 + 4 + 4, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				DoError(6);
				CloseByError("Invalid packet");
				return; // do not need other actions to close connection
			}
			// The comparison is done in long, so a huge uint32 length cannot wrap. Example: Size
			// 20 leaves 20 - 13 = 7 data bytes, so a declared length of 8 is rejected. Passing
			// this check also keeps the later (int) casts of dataLength in range.
			if ((long)dataLength > (long)Size - (1 + 4 + 4 + 4))
			{
				DoError(6);
				CloseByError("Invalid packet");
				return; // do not need other actions to close connection
			}
			// Once the remaining window drops below FMinWindowSize, it grows by
			// FDefaultWindowSize, and the server is told the same amount through a window-adjust
			// message.
			Conn.LocalWindowSize -= (int)dataLength;

			if (Conn.LocalWindowSize < this.FMinWindowSize)
			{
				Conn.LocalWindowSize += this.FDefaultWindowSize;
				SSH2SendChannelWindowAdjust(Conn.RemoteChannel, (uint)FDefaultWindowSize);
			}
			if (Conn != null)
			{
				// The data type is stored on the connection before DoExtendedData, so the handler
				// can read which stream the bytes belong to.
				Conn.FExtDataType = (int)DataType;

				{
					byte[] local = ReceivedData;
					SBUtils.__Global.SetLength(ref local, (int)dataLength);
					ReceivedData = local;
				}
				SBUtils.__Global.SBMove(Buffer, 1 + 4 + 4 + 4, ReceivedData, 0, (int)dataLength);
				try
				{
					Conn.DoExtendedData(ReceivedData);
				}
				finally
				{
					{
						byte[] local = ReceivedData;
						// The copy is released in finally, so it is freed after the handler
						// returns even if the handler throws.
						SBUtils.__Global.ReleaseArray(ref local);
						ReceivedData = local;
					}
				}
			}
		}


		/// <summary>
		/// Parses a server-initiated channel open. The common header is the type string, the sender
		/// channel, the initial window and the max packet size. It then handles the
		/// "forwarded-tcpip" and "x11" types by finding a matching tunnel, creating a local channel
		/// and confirming it.
		/// </summary>
		protected internal void SSH2ParseServerChannelOpen(byte[] Buffer, int Size)
		{


			byte[] ChannelType;
			byte[] origAddress;
			byte[] bindAddress;
			int origPort;
			uint remoteChannel;
			uint windowSize;

			uint maxPacketSize;
			int Offset;
			TElSSHClientTunnelConnection Conn;
			SBSSHCommon.TElCustomSSHTunnel Tunnel;
			int i;
			int i1;

			ChannelType = null;
			origAddress = null;
			bindAddress = null;
			try
			{
				try
				{
					ChannelType = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
					// Each string costs a 4-byte length prefix plus its bytes. Example: for type
					// "x11" (3 bytes), the sender channel is at 8, the window at 12 and the max
					// packet at 16, which leaves Offset at 20.
					remoteChannel = SBSSHUtils.__Global.ReadLength(Buffer, 1 + 4 + ((ChannelType != null)
						? ((int)ChannelType.Length)
						: 0), Size);
					Offset = 1 + 4 + ((ChannelType != null)
						? ((int)ChannelType.Length)
						: 0)
						+ 4;
					windowSize = SBSSHUtils.__Global.ReadLength(Buffer, Offset, Size);
					Offset += 4;
					maxPacketSize = SBSSHUtils.__Global.ReadLength(Buffer, Offset, Size);
					Offset += 4;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;

					DoError(6);
					CloseByError("Invalid packet");

					return; // do not need other actions to close connection
				}
				if (SBUtils.__Global.CompareContent(ChannelType, SBUtils.__Global.BytesOfString("forwarded-tcpip")))
				{
					try
					{
						// Reads a string, then a uint32 taken as the port to match against
						// tunnels, then a second string. Offset advances past each field.
						origAddress = SBSSHUtils.__Global.ReadBuffer(Buffer, Offset, Size);
						Offset += 4 + ((origAddress != null)
							? ((int)origAddress.Length)
							: 0);
						origPort = (int)SBSSHUtils.__Global.ReadLength(Buffer, Offset, Size);
						Offset += 4;
						bindAddress = SBSSHUtils.__Global.ReadBuffer(Buffer, Offset, Size);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;

						DoError(6);
						CloseByError("Invalid packet");

						return; // do not need other actions to close connection
					}
					Tunnel = null;
					Conn = null;
					if ((FTunnelList != null))
					{
						// An empty list gives i = -1, so the loop is skipped. Otherwise the first
						// remote-forward tunnel whose Port or BoundPort equals the received port
						// wins. Matching BoundPort covers forwardings that asked for port 0 and
						// were given a port by the server.
						i = FTunnelList.Count - 1;
						i1 = 0;
						if (i1 <= i)
						{
							i += 1;
							do
							{
								if ((FTunnelList[i1] is SBSSHCommon.TElRemotePortForwardSSHTunnel && (((SBSSHCommon.TElRemotePortForwardSSHTunnel)FTunnelList[i1]).Port == origPort || ((SBSSHCommon.TElRemotePortForwardSSHTunnel)FTunnelList[i1]).BoundPort == origPort)))
								{
									Tunnel = (SBSSHCommon.TElCustomSSHTunnel)FTunnelList[i1];
									break;
								}
								i1++;
							}
							while ( i1 != i );
						}
					}
					if (Tunnel != null)
					{
						// DoTunnelRequest lets the tunnel's owner accept or refuse. An accepted
						// channel keeps the server's window and packet limit for sending, while
						// 32768 is advertised for both in the opposite direction.
						if (DoTunnelRequest(Tunnel))
						{
							SSH2CreateChannel(Tunnel, ref Conn);
							Conn.RemoteChannel = remoteChannel;
							Conn.WindowSize = windowSize;
							Conn.LocalWindowSize = 32768;
							Conn.MaxPacketSize = (int)maxPacketSize;
							SSH2SendChannelOpenConfirmation(Conn.RemoteChannel, Conn.LocalChannel, 32768, 32768);
							Tunnel.DoOpen(Conn);
						}
						else
						{
							// A refused channel is answered with reason code 1 and the text
							// "Forbidden", so the server can drop it without affecting the
							// session.
							SSH2SendChannelOpenFailure(remoteChannel, 1, SBStrUtils.__Global.StrToUTF8("Forbidden"), SBUtils.__Global.EmptyArray());
						}
					}
				}
				else
				{
					if (SBUtils.__Global.CompareContent(ChannelType, SBUtils.__Global.BytesOfString("x11")))
					{
						try
						{
							// The x11 originator string and port are read only to check the packet
							// is well formed. Their values are not used.
							bindAddress = SBSSHUtils.__Global.ReadBuffer(Buffer, Offset, Size);
							Offset += 4 + ((bindAddress != null)
								? ((int)bindAddress.Length)
								: 0);
							SBSSHUtils.__Global.ReadLength(Buffer, Offset, Size);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;

							DoError(6);
							CloseByError("Invalid packet");

							return; // do not need other actions to close connection
						}
						Tunnel = null;
						Conn = null;
						// The first X11 tunnel in the list takes the channel. If none is
						// registered, the whole session is closed with error 200.
						if ((FTunnelList != null))
						{
							i = FTunnelList.Count - 1;
							i1 = 0;
							if (i1 <= i)
							{
								i += 1;
								do
								{
									if ((FTunnelList[i1] is SBSSHCommon.TElX11ForwardSSHTunnel))
									{
										Tunnel = (SBSSHCommon.TElCustomSSHTunnel)FTunnelList[i1];
										break;
									}
									i1++;
								}
								while ( i1 != i );
							}
						}
						if (Tunnel != null)
						{
							SSH2CreateChannel(Tunnel, ref Conn);
							Conn.RemoteChannel = remoteChannel;
							Conn.WindowSize = windowSize;
							Conn.LocalWindowSize = 32768;
							Conn.MaxPacketSize = 32768;
							SSH2SendChannelOpenConfirmation(Conn.RemoteChannel, Conn.LocalChannel, Conn.LocalWindowSize, Conn.MaxPacketSize);
							Tunnel.DoOpen(Conn);
						}
						else
						{
							DoError(200);
							CloseByError("Internal error");
							return; // do not need other actions to close connection
						}
					}
				}
			}
			finally
			{
				{
					// This finally block runs on every exit, including the early returns after a
					// parse error, so all three temporary buffers are released.
					byte[] local = ChannelType;
					SBUtils.__Global.ReleaseArray(ref local);
					ChannelType = local;
				}
				{
					byte[] local = origAddress;
					SBUtils.__Global.ReleaseArray(ref local);
					origAddress = local;
				}
				{
					byte[] local = bindAddress;
					SBUtils.__Global.ReleaseArray(ref local);
					bindAddress = local;
				}
			}
		}


		/// <summary>
		/// Parses a channel-open failure: local channel, reason code and description. The
		/// description is kept in FErrorString, and the pending connection is detached from
		/// FChannels and its tunnel before the tunnel's error event is raised with the reason and
		/// the connection's Data.
		/// </summary>
		protected internal void SSH2ParseServerChannelOpenFailure(byte[] Buffer, int Size)
		{
			uint phChannel;
			uint Reason;
			byte[] desc;
			TElSSHClientTunnelConnection Conn;
			try
			{
				phChannel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
				Reason = SBSSHUtils.__Global.ReadLength(Buffer, 1 + 4, Size);
				desc = SBSSHUtils.__Global.ReadBuffer(Buffer, 1 + 4 + 4, Size);
				if (((desc != null)
							? ((int)desc.Length)
							: 0) > 0)
				{
					// The description is passed to DoDataDebug only when it is not empty.
					DoDataDebug(((byte[])desc));
				}
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelOpenFailure", "" + SBStrUtils.__Global.IntToStr((long)phChannel) + ", " + SBStrUtils.__Global.IntToStr((long)Reason) + ", " + SBStrUtils.__Global.UTF8ToStr(desc));
				}
				// The description is decoded before ReleaseArray, because the buffer is not used
				// afterwards.
				FErrorString = DecodeString(desc);
				SBUtils.__Global.ReleaseArray(ref desc);
				Conn = SSH1GetTunnelConnectionByLocalChannel(phChannel);
				if (Conn != null)
				{
					FChannels.Remove(Conn);
					Conn.Tunnel.RemoveConnection(Conn);
					Conn.Tunnel.DoError((int)Reason, Conn.Data);
					// While FLockFlag is set the object is not freed here; only FDirtyFlag is
					// raised. Otherwise it is freed and the local reference set to nil.
					if (Conn.FLockFlag)
						Conn.FDirtyFlag = true;
					else
					{
						object local = Conn;
						SBUtils.__Global.FreeAndNil(ref local);
						Conn = (TElSSHClientTunnelConnection)local;
					}
				}
				else
				{
					DoError(6);
					CloseByError("Invalid packet");

					return; // do not need other actions to close connection
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				DoError(6);
				CloseByError("Invalid packet");
			}
		}


		/// <summary>
		/// Replies to an EOF by closing this side of the channel. The LocalChannelClosed flag,
		/// which the close parser also checks, keeps the channel-close message from being sent
		/// twice.
		/// </summary>
		protected internal void SSH2ParseServerChannelEOF(byte[] Buffer, int Size)
		{
			uint Channel;
			TElSSHClientTunnelConnection Conn;
			try
			{
				Channel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				DoError(6);
				CloseByError("Invalid packet");

				return; // do not need other actions to close connection
			}

			Conn = SSH1GetTunnelConnectionByLocalChannel(Channel);
			if (Conn == null)
			{
				DoError(6);
				CloseByError("Invalid packet");

				return; // do not need other actions to close connection
			}


			if (!Conn.LocalChannelClosed)
			{
				SSH2SendChannelClose(Conn.RemoteChannel);
				Conn.LocalChannelClosed = true;
			}
		}


		/// <summary>
		/// Parses a channel close. Unlike the other parsers, an unknown channel is ignored here
		/// rather than treated as an error. For a command tunnel with commands still pending, it
		/// opens a new session channel for the next command.
		/// </summary>
		protected internal void SSH2ParseServerChannelClose(byte[] Buffer, int Size)
		{


			uint Channel;
			TElSSHClientTunnelConnection Conn;
			SBSSHCommon.TElCommandSSHTunnel Tunnel;
			object Data;

			try
			{
				Channel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				DoError(6);
				CloseByError("Invalid packet");

				return; // do not need other actions to close connection
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelClose", "" + SBStrUtils.__Global.IntToStr((long)Channel));
			}

			Conn = SSH1GetTunnelConnectionByLocalChannel(Channel);
			if (Conn == null)
				return;
			// Both close flags are set before SSH2DestroyChannel, and this side's close is sent
			// only if EOF handling has not already sent it.
			Conn.RemoteChannelClosed = true;
			if (!Conn.LocalChannelClosed)
			{
				SSH2SendChannelClose(Conn.RemoteChannel);
				Conn.LocalChannelClosed = true;
			}
			if (Conn.Tunnel is SBSSHCommon.TElCommandSSHTunnel)
			{
				Tunnel = (SBSSHCommon.TElCommandSSHTunnel)Conn.Tunnel;
				// Data is saved before the connection is destroyed, so it can move onto the
				// channel for the next command.
				Data = Conn.Data;
			}
			else
			{
				Tunnel = null;
				Data = null;
			}

			// The second argument is true only when more commands remain. Example: with 3 commands
			// and ActiveCommand 0, 0 >= 2 is false, so it is true and the next channel runs
			// command 1. At ActiveCommand 2 it is false and nothing follows.
			this.SSH2DestroyChannel(Conn, !((Tunnel == null) || Tunnel.ActiveCommand >= Tunnel.Commands.Count - 1));
			if (Tunnel != null)
			{
				if (Tunnel.ActiveCommand < Tunnel.Commands.Count - 1)
				{
					Tunnel.ActiveCommand = Tunnel.ActiveCommand + 1;
					Conn = null;
					SSH2CreateChannel(Tunnel, ref Conn);
					Conn.Data = Data;
					SSH2SendChannelOpenSession(Conn.LocalChannel);
				}
			}
		}


		/// <summary>
		/// Parses a channel request: channel, request name and want-reply flag at 9 + name length.
		/// It records "exit-status" and "exit-signal" on the connection, answers every other
		/// request with failure, and sends success or failure only when the server asked for a
		/// reply.
		/// </summary>
		protected internal void SSH2ParseServerChannelRequest(byte[] Buffer, int Size)
		{


			uint phChannel;
			byte[] Request;
			bool WantReply;
			bool Success;
			byte[] signal;
			int XOffset;
			uint status;
			string signalStr;
			TElSSHClientTunnelConnection Conn;
			Success = true;
			signal = null;
			Request = null;
			try
			{
				try
				{
					phChannel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
					Request = SBSSHUtils.__Global.ReadBuffer(Buffer, 1 + 4, Size);
					WantReply = SBSSHUtils.__Global.ReadBoolean(Buffer, 1 + 4 + 4 + ((Request != null)
						? ((int)Request.Length)
						: 0), Size);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;

					DoError(6);
					CloseByError("Invalid packet");

					return; // do not need other actions to close connection
				}
				Success = true;
				if (SBUtils.__Global.CompareContent(Request, SBUtils.__Global.BytesOfString("exit-status")))
				{
					try
					{
						if (WantReply)
							SSH2ProcessExitReplyRequest();
						// The status follows the 1-byte want-reply flag. Example: "exit-status" is
						// 11 bytes, so want-reply is at 20 and the status at 21.
						status = SBSSHUtils.__Global.ReadLength(Buffer, 1 + 4 + 4 + ((Request != null)
							? ((int)Request.Length)
							: 0)
							+ 1, Size);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;

						DoError(6);
						CloseByError("Invalid packet");

						return; // do not need other actions to close connection
					}
					Conn = SSH1GetTunnelConnectionByLocalChannel(phChannel);
					if (Conn != null)
					{
						Conn.ExitStatus = (int)status;
						Conn.CloseType = SBSSHCommon.TSSHCloseType.ctReturn;
					}
				}
				else
				{
					if (SBUtils.__Global.CompareContent(Request, SBUtils.__Global.BytesOfString("exit-signal")))
					{
						try
						{
							if (WantReply)
								SSH2ProcessExitReplyRequest();
							signal = SBSSHUtils.__Global.ReadBuffer(Buffer, 1 + 4 + 4 + ((Request != null)
								? ((int)Request.Length)
								: 0)
								+ 1, Size);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;

							DoError(6);
							CloseByError("Invalid packet");

							return; // do not need other actions to close connection
						}
						// XOffset skips the signal name with its 4-byte prefix and lands on the
						// core-dumped flag. That flag is read and its value discarded, and the
						// increment steps over its single byte to reach the error message.
						XOffset = 1 + 4 + 4 + ((Request != null)
							? ((int)Request.Length)
							: 0)
							+ 1 + 4 + ((signal != null)
							? ((int)signal.Length)
							: 0);
						SBSSHUtils.__Global.ReadBoolean(Buffer, XOffset, Size);
						XOffset++;
						try
						{
							// Request is reused to hold the error message, so the finally block
							// releases whichever buffer it holds last.
							Request = SBSSHUtils.__Global.ReadBuffer(Buffer, XOffset, Size);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;

							// A missing or malformed message is treated as empty, so the signal is
							// still recorded rather than the session being closed.
							SBUtils.__Global.SetLength(ref Request, 0);
						}
						Conn = SSH1GetTunnelConnectionByLocalChannel(phChannel);
						if (Conn != null)
						{
							// A signal exit records ExitStatus 0 and marks the close type as
							// signal.
							Conn.ExitStatus = 0;
							signalStr = SBStrUtils.__Global.DefEncodingToStr(signal);
							Conn.ExitSignal = signalStr;
							Conn.ExitMessage = DecodeString(Request);
							Conn.CloseType = SBSSHCommon.TSSHCloseType.ctSignal;
						}
					}
					else
					{
						
						// Both branches set failure, so keepalive probes and all unrecognised
						// requests get a failure reply when one is wanted.
						if (SBUtils.__Global.CompareContent(Request, SBUtils.__Global.BytesOfString("keepalive@openssh.com")))
							Success = false;
						else
							Success = false;
					}
				}
				;
				if (WantReply)
				{
					// The connection is looked up again because the other request types never
					// looked it up. With no such channel, a request that wants a reply closes the
					// session with error 102.
					Conn = SSH1GetTunnelConnectionByLocalChannel(phChannel);
					if (Conn != null)
					{
						if (Success)
							SSH2SendChannelSuccess(Conn.RemoteChannel);
						else
							SSH2SendChannelFailure(Conn.RemoteChannel);
					}
					else
					{
						DoError(102);
						CloseByError("Invalid packet");
						return; // do not need other actions to close connection
					}
				}
			}
			finally
			{
				{
					byte[] local = Request;
					SBUtils.__Global.ReleaseArray(ref local);
					Request = local;
				}
				{
					byte[] local = signal;
					SBUtils.__Global.ReleaseArray(ref local);
					signal = local;
				}
			}
		}


		/// <summary>
		/// Adds the server's adjustment to the connection's send window, saturating at the uint32
		/// maximum, then calls SendData with no new bytes once the window has changed. Adjustments
		/// for unknown channels are ignored.
		/// </summary>
		protected internal void SSH2ParseServerChannelWindowAdjust(byte[] Buffer, int Size)
		{
			uint phChannel;
			uint wadj;
			TElSSHClientTunnelConnection Conn;
			try
			{
				phChannel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
				wadj = SBSSHUtils.__Global.ReadLength(Buffer, 1 + 4, Size);
				Conn = SSH1GetTunnelConnectionByLocalChannel(phChannel);
				if (Conn != null)
				{
					// The sum is done in ulong so it cannot wrap. Example: a window of 4294967000
					// plus 1000 is clamped to 4294967295.
					if ((ulong)Conn.WindowSize + wadj > 4294967295U)
					{
						Conn.WindowSize = 4294967295U;
					}
					else
					{
						Conn.WindowSize += wadj;
					}
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelWindowAdjust", "Increasing window by " + SBStrUtils.__Global.IntToStr((long)wadj) + " bytes");
					}


					// On an OpenSSH server, a window that reaches exactly 262144 through an
					// adjustment of 131072 is set back to 131072.
					if ((FIsOpenSSH && Conn.WindowSize == 262144) && wadj == 131072)
					{
						Conn.WindowSize = 131072;
					}

					Conn.SendData(SBUtils.__Global.EmptyArray());
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				DoError(6);
				CloseByError("Invalid packet");
			}
		}
		/// <summary>
		/// Replies to global requests are matched in order against FRequestedRemoteForwardings,
		/// taking the oldest pending forwarding. An empty queue means the reply is ignored.
		/// </summary>
		protected internal void SSH2ParseServerRequestSuccess(byte[] Buffer, int Size)
		{
			if (this.FRequestedRemoteForwardings.Count > 0)
			{
				SBSSHCommon.TElRemotePortForwardSSHTunnel Forwarding = (((SBSSHCommon.TElRemotePortForwardSSHTunnel)this.FRequestedRemoteForwardings[0]));
				// When port 0 was requested, the server's reply carries the port it chose at
				// offset 1. If that cannot be read, BoundPort becomes 0. Otherwise the bound port
				// is the requested one.
				if (Forwarding.Port == 0)
				{



					try
					{
						int buf = (int)SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
						Forwarding.BoundPort = buf;
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;

						Forwarding.BoundPort = 0;
					}
				}
				else
				{
					Forwarding.BoundPort = Forwarding.Port;
				}
				// The entry is dequeued before the event, so a handler that sends a new forwarding
				// request adds it behind the remaining entries.
				this.FRequestedRemoteForwardings.RemoveAt(0);
				Forwarding.DoSetupSucceeded();
			}
		}



		/// <summary>
		/// Dequeues the oldest pending forwarding and reports its failure. A failure reply with an
		/// empty queue does nothing.
		/// </summary>
		protected internal void SSH2ParseServerRequestFailure(byte[] Buffer, int Size)
		{
			if (this.FRequestedRemoteForwardings.Count > 0)
			{
				SBSSHCommon.TElRemotePortForwardSSHTunnel Forwarding = (((SBSSHCommon.TElRemotePortForwardSSHTunnel)this.FRequestedRemoteForwardings[0]));
				this.FRequestedRemoteForwardings.RemoveAt(0);
				Forwarding.DoSetupFailed();
			}
		}


		/// <summary>
		/// Chooses the next authentication method from AuthTypes, the server's list of methods that
		/// may continue, matched by substring search. A method is tried only if its bit is set in
		/// both FSSH2EnabledAuthTypes and FAuthenticationTypes. If nothing fits, the session closes
		/// with error 114.
		/// </summary>
		protected internal void SSH2ContinueAuthentication(string AuthTypes)
		{

			string newPassword;
			string token = null;
			int getVarUint32;
			int maxPriority;
			int activeMethodInd;
			int index;
			int i2;
			byte[] AuthTypesBuf = SBUtils.__Global.BytesOfString(AuthTypes);

			// A pending password change is handled first, and only once. FPasswordChangeRequested
			// is set whether or not a new password was supplied, and no other method is tried on
			// this call.
			if ((this.FRequestPasswordChange && !this.FPasswordChangeRequested))
			{
				newPassword = "New password needed";
				if (DoPasswordChangeRequest(newPassword, ref token))
				{
					SSH2SendUserauthRequestPassword(true, token);
				}
				this.FPasswordChangeRequested = true;
				return;
			}
			// Non-custom orders use a fixed sequence: keyboard-interactive first under aoDefault,
			// then public key, password and host-based, and keyboard-interactive last under
			// aoKbdIntLast.
			if (this.FAuthOrder != SBSSHCommon.TSBSSHAuthOrder.aoCustom)
			{
				if (((this.FSSH2EnabledAuthTypes & 16) > 0) && ((this.FAuthenticationTypes & 16) > 0) && ((this.FAuthOrder == SBSSHCommon.TSBSSHAuthOrder.aoDefault) && AuthTypes.IndexOf((string)SBSSHConstants.__Global.SSH_CONST_BUF_KEYBOARD_INTERACTIVE) >= 0))
				{
					SSH2EstablishAuthKeyboardInteractive();
				}
				else
				{
					if (((this.FSSH2EnabledAuthTypes & 2) > 0) && ((this.FAuthenticationTypes & 2) > 0) && (AuthTypes.IndexOf((string)SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY) >= 0))
					{
						// FSSH2LastKeyIndex is reset only when switching from another method.
						// Consecutive public-key rounds therefore resume from the stored key
						// index.
						if (this.FSSH2LastUserauthMethod != 2)
						{
							this.FSSH2LastKeyIndex = 0;
							this.FWrkArdFSecure1 = false;
						}
						SSH2EstablishAuthPublicKey(this.FSSH2LastKeyIndex);
					}
					else
					{
						if (((this.FSSH2EnabledAuthTypes & 4) > 0) && ((this.FAuthenticationTypes & 4) > 0) && (AuthTypes.IndexOf((string)SBSSHConstants.__Global.SSH_CONST_BUF_PASSWORD) >= 0))
						{
							SSH2SendUserauthRequestPassword(false, "");
						}
						else
						{
							if (((this.FSSH2EnabledAuthTypes & 8) > 0) && ((this.FAuthenticationTypes & 8) > 0) && (AuthTypes.IndexOf((string)SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED) >= 0))
							{
								if (this.FSSH2LastUserauthMethod != 8)
								{
									this.FSSH2LastKeyIndex = 0;
								}
								SSH2EstablishAuthHostbased(this.FSSH2LastKeyIndex);
							}
							else
							{
								if (((this.FSSH2EnabledAuthTypes & 16) > 0) && ((this.FAuthenticationTypes & 16) > 0) && ((this.FAuthOrder == SBSSHCommon.TSBSSHAuthOrder.aoKbdIntLast) && AuthTypes.IndexOf((string)SBSSHConstants.__Global.SSH_CONST_BUF_KEYBOARD_INTERACTIVE) >= 0))
								{
									SSH2EstablishAuthKeyboardInteractive();
								}
								else
								{
									DoError(114);
									CloseByError("No more authentication methods available");
									return; // do not need other actions to close connection
								}
							}
						}
					}
				}
			}
			else
			{
				// The custom order scans indexes 4 down to 0. Decrementing getVarUint32 to -1
				// makes it the loop's stop value. The method with the highest priority from this[]
				// wins, and because of >=, a tie goes to the lower index. Since maxPriority starts
				// at 0, a negative priority is never chosen.
				maxPriority = 0;
				activeMethodInd = -1;
				getVarUint32 = 0;
				i2 = 4;
				if (i2 >= getVarUint32)
				{
					getVarUint32--;
					do
					{
						if (this[__Global.AuthTypeConsts[i2]] >= maxPriority && (FAuthenticationTypes & __Global.AuthTypeConsts[i2]) > 0 && ((FSSH2EnabledAuthTypes & __Global.AuthTypeConsts[i2]) > 0) && SBStrUtils.__Global.StringIndexOf(AuthTypes, __Global.AuthTypeNames[i2]) >= 0)
						{
							maxPriority = this[__Global.AuthTypeConsts[i2]];
							activeMethodInd = i2;
						}
						i2--;
					}
					while ( i2 != getVarUint32 );
				}
				if (activeMethodInd >= 0)
				{

					index = __Global.AuthTypeConsts[activeMethodInd];
					// Constant 16 starts keyboard-interactive. Values 2, 4 and 8 go to public key,
					// password and host-based, and any other value sends nothing.
					if (index != 16)
					{
						switch (index)
						{
							case 2:
							{
								if (this.FSSH2LastUserauthMethod != 2)
								{
									this.FSSH2LastKeyIndex = 0;
									this.FWrkArdFSecure1 = false;
								}
								SSH2EstablishAuthPublicKey(this.FSSH2LastKeyIndex);
							}

							break;
							case 4:
							{
								SSH2SendUserauthRequestPassword(false, "");
							}

							break;
							case 8:
							{
								if (this.FSSH2LastUserauthMethod != 8)
								{
									this.FSSH2LastKeyIndex = 0;
								}
								SSH2EstablishAuthHostbased(this.FSSH2LastKeyIndex);
							}
							break;
						}
					}
					else
					{
						SSH2EstablishAuthKeyboardInteractive();
					}
				}
				else
				{
					DoError(114);
					CloseByError("No more authentication methods available");
					return; // do not need other actions to close connection
				}
			}
		}
		/// <summary>
		/// Frames the payload of Size bytes at FOutBuffer[5]. It optionally compresses it, writes
		/// the 4-byte packet length and the padding-length byte in front, and appends padding. Once
		/// established it encrypts, appends the bytes SSH2EncryptPacket returns, and sends.
		/// </summary>
		protected internal void SSH2SendOnTransportLayer(int Size)
		{
			byte X;
			int i2 = 0;
			byte[] strdata = null;
			int blockSize;
			byte[] compdata;
			
		  // Byte 5 is the message type, kept as the last message sent and written to the debug
		  // dump.
		  this.FSSH2ClientLastMessage = FOutBuffer[5];
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendOnTransportLayer", "packet=" + SBStrUtils.__Global.IntToStr(this.FSSH2ClientLastMessage));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendOnTransportLayer", FOutBuffer, 1 + 4, Size);
			}
			compdata = null;

			try
			{
				if ((((this.FSSH2Params.CompAlgorithmCS == 1
						|| this.FSSH2Params.CompAlgorithmCS == 2)
						&& this.FSSH2State == SBSSHCommon.TSBSSHState.ssEstablished) && this.FSSH2ZlibInitialized)
				)
				{
					try
					{
						// The payload is copied out, compressed into strdata and copied back in
						// place, and Size then becomes the compressed length i2.
						SBUtils.__Global.SetLength(ref strdata, Size);
						SBUtils.__Global.SBMove(FOutBuffer, 1 + 4, strdata, 0, Size);
						SSH2CompressPacket(((byte[])strdata), ref strdata, ref i2);
						SBUtils.__Global.SBMove(strdata, 0, FOutBuffer, 1 + 4, i2);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;

						DoError(106);
						CloseByError(E.Message);
						return; // do not need other actions to close connection
					}
					
					Size = i2;
				}
				// For the listed cipher and MAC ids, the alignment leaves out the 4-byte length
				// field. Example: with block 16 and Size 20, the usual rule gives 16 - (25 % 16) =
				// 7, and the whole packet is 32 bytes. The other rule gives 16 - (21 % 16) = 11,
				// and the 32 bytes then exclude the length field.
				blockSize = Math.Max(8, FSSH2Params.EncCSBlockSize);
				if (this.FSSH2State == SBSSHCommon.TSBSSHState.ssEstablished
					&& ((FEncryptionAlgorithmCS == 31
					|| FEncryptionAlgorithmCS == 32
					|| FEncryptionAlgorithmCS == 33
					|| FEncryptionAlgorithmCS == 34
					|| FEncryptionAlgorithmCS == 35
					|| FEncryptionAlgorithmCS == 36)
					|| FMacAlgorithmCS == 19
					|| FMacAlgorithmCS == 20))
				{
					X = (byte)(blockSize - ((Size + 1) % blockSize));
				}
				else
				{
					X = (byte)(blockSize - ((Size + 1 + 4) % blockSize));
				}

				// At least 4 padding bytes are kept. Example: block 8 and Size 26 give 8 - (31 %
				// 8) = 1, which becomes 9, and 31 + 9 = 40 is a multiple of 8.
				if (X < 4)
				{
					X += (byte)blockSize;

				}

				// The packet length is written big-endian and counts the padding-length byte, the
				// payload and the padding, but not the length field itself.
				FOutBuffer[0] = (byte)(((uint)(Size + X + 1)) >> 24);
				FOutBuffer[1] = (byte)(((uint)(Size + X + 1)) >> 16 & 255);
				FOutBuffer[2] = (byte)(((uint)(Size + X + 1)) >> 8 & 255);
				FOutBuffer[3] = (byte)((Size + X + 1) & 255);
				FOutBuffer[4] = X;
				// Padding is zero-filled first and replaced with random bytes only once the
				// session is established.
				SBUtils.__Global.FillChar(FOutBuffer, X, (byte)0, 1 + 4 + Size);
				if (this.FSSH2State == SBSSHCommon.TSBSSHState.ssEstablished)
				{
					for (i2 = 0; i2 <= X - 1; i2++)
					{
						FOutBuffer[1 + 4 + Size + i2] = (byte)SBRandom.__Global.SBRndGenerate(255u);
					}
					compdata = SSH2EncryptPacket(FOutBuffer, ref FOutBuffer, 1 + 4 + Size + X);
				}

				// The sequence number advances for every packet, encrypted or not, after
				// encryption has used the current value.
				this.FSSH2ClientSequenceNumber++;
				if (this.FSSH2State == SBSSHCommon.TSBSSHState.ssEstablished)
				{
					SBUtils.__Global.SBMove(((byte[])compdata), 0, FOutBuffer, 1 + 4 + Size + X, ((compdata != null)
						? ((int)compdata.Length)
						: 0));
					DoSend(FOutBuffer, 1 + 4 + Size + X + ((compdata != null)
						? ((int)compdata.Length)
						: 0));
				}
				else
				{
					if (FObfuscatePackets)
						ObfuscateOutput(FOutBuffer, 0, 1 + 4 + Size + X);
					DoSend(FOutBuffer, 1 + 4 + Size + X);
				}
			}
			finally
			{
				{
					byte[] local = compdata;
					SBUtils.__Global.ReleaseArray(ref local);
					compdata = local;
				}
				{
					byte[] local = strdata;
					SBUtils.__Global.ReleaseArray(ref local);
					strdata = local;
				}
			}
		}

				
		/// <summary>
		/// Builds a disconnect message: type 1 at FOutBuffer[5], then a uint32 reason code, the
		/// description string and an empty language string written from offset 6.
		/// </summary>
		protected internal void SSH2SendDisconnect(int ReasonCode, byte[] Desc)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendDisconnect", "" + SBStrUtils.__Global.IntToStr(ReasonCode) + ", " + SBStrUtils.__Global.UTF8ToStr(Desc));
			}
			FOutBuffer[1 + 4] = 1;

			int size;
			byte[] data;
			byte[] reasonBytes;
			byte[] descBytes;
			byte[] langBytes;
	

			reasonBytes = SBUtils.__Global.GetBytes32((uint)ReasonCode);
			descBytes = SBSSHUtils.__Global.WriteString(Desc, false);
			langBytes = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
			data = SBUtils.__Global.SBConcatArrays(reasonBytes, descBytes, langBytes);
			SBUtils.__Global.ReleaseArray(ref reasonBytes);
			SBUtils.__Global.ReleaseArray(ref descBytes);
			SBUtils.__Global.ReleaseArray(ref langBytes);

			size = ((data != null)
				? ((int)data.Length)
				: 0);
			SBUtils.__Global.SBMove(data, 0, FOutBuffer, 1 + 4 + 1, size);
			SBUtils.__Global.ReleaseArray(ref data);
			// One is added for the type byte, which sits in front of the copied payload.
			SSH2SendOnTransportLayer(1 + size);




		}
	}
}
