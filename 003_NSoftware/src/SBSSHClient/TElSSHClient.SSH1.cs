/*
 * Runs the client side of SSH protocol version 1 once the transport is up: authentication, session
 * set-up, tunnel negotiation and the outgoing packets for each step. Every sender writes the
 * packet type into FOutBuffer[16] and the payload from index 17 on. It then passes
 * SSH1SendOnTransportLayer the length of the type byte plus the payload. Authentication walks the
 * method bits of a mask, keeping the untried bits in FLastAuthMask so each refusal can resume; the
 * RSA methods also step through FKeyStorage via FLastKeyIndex. After login, compression, pty and
 * each tunnel are negotiated one at a time, each server answer calling the next step, until the
 * shell or command starts.
 */
using System;
using SBSSHCommon;
using SBSSHTerm;

namespace SBSSHClient
{

	public partial class TElSSHClient : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Handles a server request to open an authentication agent channel. The first agent tunnel
		/// in FTunnelList gets a new local channel and a confirmation; if the list holds none, the
		/// server gets an open failure.
		/// </summary>
		protected internal void SSH1ParseServerAgentOpen(byte[] Buffer, int Size)
		{
			uint PeerChannel;
			uint LocalChannel;
			bool tunnelFound;
			int idx;
			TElSSHClientTunnelConnection conn = null;
			// Buffer[0] is the packet type and the peer channel is a 4-byte value at offset 1, so
			// fewer than 5 bytes cannot hold it and the connection is closed instead of reading.
			if (Size < 5)
			{
				DoError(6);
				
				CloseByError("Invalid packet");
				return;
			}
			PeerChannel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			tunnelFound = false;
			if (FTunnelList != null)
			{
				for (idx = 0; idx <= (FTunnelList.Count - 1); idx++ )
				{
					// Only the first matching tunnel is used; the break keeps later agent tunnels
					// from opening a second connection for the same peer channel.
					if (FTunnelList[idx] is TElAuthenticationAgentSSHTunnel)
					{
						// The local channel and conn are created before the confirmation, so the
						// confirmation can name both channels and DoOpen receives a filled
						// connection.
						LocalChannel = SSH1CreateServerClientChannel(PeerChannel, idx, ref conn);
						SSH1SendChannelOpenConfirmation(PeerChannel, LocalChannel);
						FTunnelList[idx].DoOpen(conn);
						tunnelFound = true;
						break;
					}
				}
			}
			if (!tunnelFound)
			{
				SSH1SendChannelOpenFailure(PeerChannel);
			}
			if ((SBDumper.__Global.Dumper) != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (SBDumper.__Global.Dumper != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH1ParseServerAgentOpen", "Authentication agent tunnel opened");
			}
		}

		/// <summary>
		/// Same flow as the agent handler but for X11 tunnels; here the packet holds a 4-byte peer
		/// channel at offset 1 followed by an originator string at offset 5.
		/// </summary>
		protected internal void SSH1ParseServerX11Open(byte[] Buffer, int Size)
		{
			uint PeerChannel;
			uint LocalChannel;
			byte[] originator = null;
			bool tunnelFound;
			int idx;
			TElSSHClientTunnelConnection conn = null;
			try
			{
				try
				{
					PeerChannel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
					originator = SBSSHUtils.__Global.ReadBuffer(Buffer, 5, Size);
				}
				catch (System.Exception __exception1)
				{
					// A read error is rethrown only when DefaultExceptionHandler returns true;
					// otherwise it is reported and the connection closed as an invalid packet.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception1, InternalObjectID))
						throw;
					DoError(6);
					
					CloseByError("Invalid packet");
					return;
				}
				tunnelFound = false;
				if (FTunnelList != null)
				{
					for (idx = 0; idx <= (FTunnelList.Count - 1); idx++ )
					{
						if (FTunnelList[idx] is TElX11ForwardSSHTunnel)
						{
							LocalChannel = SSH1CreateServerClientChannel(PeerChannel, idx, ref conn);
							SSH1SendChannelOpenConfirmation(PeerChannel, LocalChannel);
							FTunnelList[idx].DoOpen(conn);
							tunnelFound = true;
							break;
						}
					}
				}
				if (!tunnelFound)
				{
					SSH1SendChannelOpenFailure(PeerChannel);
				}
				if ((SBDumper.__Global.Dumper) != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					if (SBDumper.__Global.Dumper != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH1ParseServerX11Open", "X11 tunnel opened");
				}
			}
			finally
			{
				// Releasing in finally frees originator on the early return after a read error as
				// well.
				SBUtils.__Global.ReleaseArray(ref originator);
			}
			
		}
		/// <summary>
		/// Reads the message string after the type byte and hands it to DoDataDebug; a malformed
		/// string closes the connection like the other parse handlers.
		/// </summary>
		protected internal void SSH1ParseServerDebug(byte[] Buffer, int Size)
		{
			byte[] message = null;
			try
			{
				try
				{
					message = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
				}
				catch (System.Exception __exception1)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception1, InternalObjectID))
						throw;
					DoError(6);
					
					CloseByError("Invalid packet");
					return;
				}
				DoDataDebug(message);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref message);
			}
			
		}
		/// <summary>
		/// Buffer must hold at least 16 bytes from index 0; the length 9 + 8 = 17 is the type byte
		/// plus those 16 bytes.
		/// </summary>
		protected internal void SSH1SendAuthRSAResponse(byte[] Buffer, int Size)
		{
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpAuthRSAResponse);
			SBUtils.__Global.SBMove(Buffer, 0, FOutBuffer, 17, 16);
			SSH1SendOnTransportLayer(9 + 8);
		}
		protected internal void SSH1SendAuthRhosts()
		{
			byte[] userNameRaw;
			byte[] lenBuf;
			byte[] buf;
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpAuthRhosts);
			// The user name goes out as a 4-byte length followed by its bytes; a null result gives
			// a zero length and no bytes.
			userNameRaw = SBUtils.__Global.BytesOfString(FUserName);
			lenBuf = SBUtils.__Global.GetBytes32((uint)(userNameRaw != null ? userNameRaw.Length : 0));
			buf = SBUtils.__Global.SBConcatArrays(lenBuf, userNameRaw);
			SBUtils.__Global.ReleaseArray(ref lenBuf);
			SBUtils.__Global.SBMove(buf, 0, FOutBuffer, 17, buf != null ? buf.Length : 0);
			try
			{
				// The length counts the type byte plus the length-prefixed name, so user "bob"
				// gives 1 + 4 + 3 = 8.
				SSH1SendOnTransportLayer(1 + (buf != null ? buf.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
				SBUtils.__Global.ReleaseArray(ref userNameRaw);
			}
			
		}
		protected internal void SSH1SendAuthTIS()
		{
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpAuthTIS);
			SSH1SendOnTransportLayer(1);
		}
		
		/// <summary>
		/// Requests a pseudo-terminal with the terminal type of the session's shell or command
		/// tunnel, or "vt100" when there is none. The payload is the length-prefixed type, four
		/// 32-bit size fields and the encoded pty modes.
		/// </summary>
		protected internal void SSH1SendRequestPty()
		{
			byte[] addBuf;
			
			byte[] envBuf;
			int i;
			
			uint width;
			uint height;
			uint widthPx;
			uint heightPx;
			TElTerminalInfo ti = null;
			// FSSH1SessionType and FSSH1ShellTunnelIndex are set by SSH1LoginCompleted, so it must
			// have run first; session type 3 or index -1 leaves ti null.
			if ( FSSH1SessionType == 1 && FSSH1ShellTunnelIndex >= 0 )
			{
				ti = (FTunnelList[FSSH1ShellTunnelIndex] as TElShellSSHTunnel).TerminalInfo;
			}
			else if ( FSSH1SessionType == 2 && FSSH1ShellTunnelIndex >= 0 )
			{
				ti = (FTunnelList[FSSH1ShellTunnelIndex] as TElCommandSSHTunnel).TerminalInfo;
			}
			if (ti != null)
				addBuf = SBUtils.__Global.BytesOfString(ti.TerminalType);
			else
				addBuf = SBUtils.__Global.BytesOfString("vt100");
			// These steps make addBuf length-prefixed. envBuf gets the 4-byte length, then grows
			// and has the text appended; addBuf is then resized and overwritten with the result.
			// For "vt100", addBuf ends up 4 + 5 = 9 bytes.
			envBuf = SBUtils.__Global.GetBytes32((uint)(addBuf != null ? addBuf.Length : 0));
			i = envBuf != null ? envBuf.Length : 0;
			SBUtils.__Global.SetLength( ref envBuf, i + (addBuf != null ? addBuf.Length : 0));
			SBUtils.__Global.SBMove(addBuf, 0, envBuf, i + 0, (addBuf != null ? addBuf.Length : 0));
			
			SBUtils.__Global.SetLength( ref addBuf, envBuf != null ? envBuf.Length : 0);
			SBUtils.__Global.SBMove(envBuf, 0, addBuf, 0, addBuf != null ? addBuf.Length : 0);
			
			width = 0x18000000;
			height = 0x50000000;
			widthPx = 0;
			heightPx = 0;
			byte[] ptyModes = SSH1EncodePtyModes(ti);

			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpRequestPty);
			
			SBUtils.__Global.SBMove(addBuf, 0, FOutBuffer, 17,
				addBuf != null ? addBuf.Length : 0);
			
			// The four size fields follow the string at 17 + addBuf.Length, 4 bytes apart, and the
			// modes start 16 bytes later at 33 + addBuf.Length.
			SBUtils.__Global.SBMove(BitConverter.GetBytes(Convert.ToUInt32(width)), 0, FOutBuffer, 17 + (addBuf != null ? addBuf.Length : 0), 4);
			
			SBUtils.__Global.SBMove(BitConverter.GetBytes(Convert.ToUInt32(height)), 0, FOutBuffer, 21 + (addBuf != null ? addBuf.Length : 0), 4);
			
			SBUtils.__Global.SBMove(BitConverter.GetBytes(Convert.ToUInt32(widthPx)), 0, FOutBuffer, 25 + (addBuf != null ? addBuf.Length : 0), 4);
			
			SBUtils.__Global.SBMove(BitConverter.GetBytes(Convert.ToUInt32(heightPx)), 0, FOutBuffer, 29 + (addBuf != null ? addBuf.Length : 0), 4);
			
			SBUtils.__Global.SBMove(ptyModes, 0, FOutBuffer, 33 + (addBuf != null ? addBuf.Length : 0), ptyModes != null ? ptyModes.Length : 0);
			
			try
			{
				// The length is the type byte, the string, the 16 size bytes and the modes: 1 + 16
				// = 17 plus the two variable parts.
				SSH1SendOnTransportLayer(17 + (addBuf != null ? addBuf.Length : 0) + (ptyModes != null ? ptyModes.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref addBuf);
				SBUtils.__Global.ReleaseArray(ref ptyModes);
				SBUtils.__Global.ReleaseArray(ref envBuf);
			}

		}
		
		protected internal void SSH1SendExecShell()
		{
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpExecShell);
			SSH1SendOnTransportLayer(1);
		}
		/// <summary>
		/// Sends FCompressionLevel as one 32-bit value; the server's answer arrives in
		/// SSH1CompressionAllowed, which goes on to the pty request.
		/// </summary>
		protected internal void SSH1SendRequestCompression()
		{
			byte[] comprBuffer;
			comprBuffer = SBUtils.__Global.GetBytes32((uint)FCompressionLevel);
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpRequestCompression);
			
			SBUtils.__Global.SBMove(comprBuffer, 0, FOutBuffer, 17,
				4);
			try
			{
				SSH1SendOnTransportLayer(5);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref comprBuffer);
			}

		}
		
		protected internal void SSH1SendExitConfirmation()
		{
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpExitConfirmation);
			SSH1SendOnTransportLayer(1);
		}
		/// <summary>
		/// The payload is the local channel, the host string, the port widened to 32 bits and the
		/// originator string, joined in that order and copied in one move after the type byte.
		/// </summary>
		protected internal void SSH1SendPortOpen(uint LocalChannel, string Host, ushort Port,
			byte[] OriginatorString)
		{
			FOutBuffer[16] = (byte) ((int)TSSH1TransportPacketType.sshpPortOpen);
			byte[] localBuf = SBUtils.__Global.GetBytes32(LocalChannel);
			byte[] toHost = SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Host), false);
			byte[] toPort = SBUtils.__Global.GetBytes32((uint)Port);
			byte[] originator = SBSSHUtils.__Global.WriteString(OriginatorString, false);
			byte[] buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { 
				localBuf,
				toHost,
				toPort,
				originator
			});
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 17, buffer != null ? buffer.Length : 0);
			try
			{
				SSH1SendOnTransportLayer(1 + (buffer != null ? buffer.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref localBuf);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref toHost);
				SBUtils.__Global.ReleaseArray(ref toPort);
				SBUtils.__Global.ReleaseArray(ref originator);
			}
		}
		/// <summary>
		/// Asks the server to listen on RemotePort and forward connections to Host:Port, with both
		/// ports sent as 32-bit fields. The answer arrives in SSH1PortForwardAllowed.
		/// </summary>
		protected internal void SSH1SendPortForwardRequest(ushort RemotePort, string Host, ushort Port)
		{
			FOutBuffer[16] = (byte) ((int)TSSH1TransportPacketType.sshpPortForwardRequest);
			byte[] portPeer = SBUtils.__Global.GetBytes32((uint)RemotePort);
			byte[] toHost = SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Host), false);
			byte[] toPort = SBUtils.__Global.GetBytes32((uint)Port);
			byte[] buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { portPeer, toHost, 
								toPort } );
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 17, buffer != null ? buffer.Length : 0);
			try
			{
				SSH1SendOnTransportLayer(1 + (buffer != null ? buffer.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref portPeer);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref toHost);
				SBUtils.__Global.ReleaseArray(ref toPort);
			}
		}
		protected internal void SSH1SendEOF()
		{
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpEOF);
			SSH1SendOnTransportLayer(1);
		}
		
		protected internal void SSH1SendAgentRequestForwarding()
		{
			FOutBuffer[16] = (byte)TSSH1TransportPacketType.sshpAgentRequestForwarding;
			SSH1SendOnTransportLayer(1);
		}

		protected internal void SSH1SendChannelOpenConfirmation(uint ServerChannel, uint ClientChannel)
		{
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpChannelOpenConfirmation);
			byte[] serverBuf = SBUtils.__Global.GetBytes32(ServerChannel);
			byte[] clientBuf = SBUtils.__Global.GetBytes32(ClientChannel);
			byte[] buffer = SBUtils.__Global.SBConcatArrays(serverBuf, clientBuf);
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 17, buffer != null ? buffer.Length : 0);
			try
			{
				SSH1SendOnTransportLayer(1 + (buffer != null ? buffer.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref serverBuf);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref clientBuf);
			}

		}
		/// <summary>
		/// The payload is the server channel, a 32-bit byte count, then Size bytes of Buffer from
		/// Offset, so FOutBuffer needs room for 17 + 8 + Size = 25 + Size bytes.
		/// </summary>
		protected internal void SSH1SendChannelData(uint ServerChannel, byte[] Buffer, int Offset, int Size)
		{
			FOutBuffer[16] = (byte) ((int)TSSH1TransportPacketType.sshpChannelData);
			byte[] serverBuf = SBUtils.__Global.GetBytes32(ServerChannel);
			byte[] sizeBuf = SBUtils.__Global.GetBytes32((uint)Size);
			byte[] buffer = SBUtils.__Global.SBConcatArrays(serverBuf, sizeBuf);
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 17, buffer != null ? buffer.Length : 0);
			SBUtils.__Global.SBMove(Buffer, Offset, FOutBuffer, 17 + (buffer != null ? buffer.Length : 0), Size);
			try
			{
				SSH1SendOnTransportLayer(1 + (buffer != null ? buffer.Length : 0) + Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref serverBuf);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref sizeBuf);
			}
		}
		
		protected internal void SSH1SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size)
		{
			// 0xFFFFFFFF is the remote channel SSH1EstablishTunneling gives the shell or command
			// connection, whose data travels as standard input rather than channel data.
			if (RemoteChannel == 0xFFFFFFFF) // Shell/command tunnel
			{
				SSH1SendStdinData(Buffer, Offset, Size);
			}
			else
			{
				SSH1SendChannelData(RemoteChannel, Buffer, Offset, Size);
			}
		}

		/// <summary>
		/// Requests X11 forwarding with the MIT-MAGIC-COOKIE-1 protocol. The cookie is 16 random
		/// bytes converted by BinaryToString and lowercased. Both strings are length-prefixed, and
		/// a 32-bit screen number ends the payload.
		/// </summary>
		protected internal void SSH1SendX11RequestForwarding()
		{
			byte[] protocol, protocolLen, cookie, cookieLen;
			byte[] buf;
			byte[] screenNumber;
			FOutBuffer[16] = (byte) ((int)TSSH1TransportPacketType.sshpX11RequestForwarding);
			protocol = SBUtils.__Global.BytesOfString("MIT-MAGIC-COOKIE-1");
			protocolLen = SBUtils.__Global.GetBytes32((uint)(protocol != null ? protocol.Length : 0));
			byte[] rnd = null;
			SBRandom.__Global.SBRndGenerate(ref rnd, 16);
			cookie = SBUtils.__Global.BytesOfString(SBUtils.__Global.BinaryToString(rnd).ToLower());
			cookieLen = SBUtils.__Global.GetBytes32((uint)(cookie != null ? cookie.Length : 0));
			screenNumber = SBUtils.__Global.GetBytes32(150);
			buf = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {
				protocolLen, protocol,
				cookieLen, cookie,
				screenNumber } );
			SBUtils.__Global.SBMove(buf, 0, FOutBuffer, 17, buf != null ? buf.Length : 0);
			SSH1SendOnTransportLayer(1 + (buf != null ? buf.Length : 0));
			SBUtils.__Global.ReleaseArray(ref protocol);
			SBUtils.__Global.ReleaseArray(ref buf);
			SBUtils.__Global.ReleaseArray(ref protocolLen);
			SBUtils.__Global.ReleaseArray(ref cookie);
			SBUtils.__Global.ReleaseArray(ref cookieLen);
			SBUtils.__Global.ReleaseArray(ref screenNumber);
		}
		/// <summary>
		/// Each value is written big-endian by hand, most significant byte first; Rows = 24 gives
		/// bytes 00 00 00 18 at indexes 17 to 20. The length 17 is the type byte plus four 4-byte
		/// values.
		/// </summary>
		protected internal void SSH1SendWindowSize(int Rows, int Cols, int Width, int Height)
		{
			FOutBuffer[16] = (byte)((int)TSSH1TransportPacketType.sshpWindowSize);
			FOutBuffer[17] = (byte)((Rows >> 24) & 0xFF);
			FOutBuffer[18] = (byte)((Rows >> 16) & 0xFF);
			FOutBuffer[19] = (byte)((Rows >> 8) & 0xFF);
			FOutBuffer[20] = (byte)((Rows) & 0xFF);
			FOutBuffer[21] = (byte)((Cols >> 24) & 0xFF);
			FOutBuffer[22] = (byte)((Cols >> 16) & 0xFF);
			FOutBuffer[23] = (byte)((Cols >> 8) & 0xFF);
			FOutBuffer[24] = (byte)((Cols) & 0xFF);
			FOutBuffer[25] = (byte)((Width >> 24) & 0xFF);
			FOutBuffer[26] = (byte)((Width >> 16) & 0xFF);
			FOutBuffer[27] = (byte)((Width >> 8) & 0xFF);
			FOutBuffer[28] = (byte)((Width) & 0xFF);
			FOutBuffer[29] = (byte)((Height >> 24) & 0xFF);
			FOutBuffer[30] = (byte)((Height >> 16) & 0xFF);
			FOutBuffer[31] = (byte)((Height >> 8) & 0xFF);
			FOutBuffer[32] = (byte)((Height) & 0xFF);
			SSH1SendOnTransportLayer(17);
		}
		
		/// <summary>
		/// Authentication starts from the method mask in FSSH1Params.Auth.
		/// </summary>
		protected internal void SSH1StartClientAuthentication()
		{
			SSH1ContinueClientAuthentication((uint)FSSH1Params.Auth);
		}
		/// <summary>
		/// Tries the methods in the fixed bit order 1, 2, 4, 8 and stores the mask minus the chosen
		/// bit in FLastAuthMask, which each refusal path passes back in. For mask 6, RSA runs first
		/// with 4 left. Once the RSA keys run out, password is tried with 0 left, and a password
		/// refusal then reaches the else branch and closes the connection.
		/// </summary>
		protected internal void SSH1ContinueClientAuthentication(uint AuthMask)
		{
			if ((AuthMask & 1u) > 0 )
			{
				FLastAuthMask = (AuthMask & ~1u);
				SSH1SendAuthRhosts();
			}
			else if ((AuthMask & 2u) > 0)
			{
				// FCurrentRSAAuth records which RSA method is running: 2 here, 8 in the rhosts-RSA
				// branch.
				FCurrentRSAAuth = 2;
				FLastAuthMask = (AuthMask & ~2u);
				SSH1EstablishAuthRSA(0);
			}
			else if ((AuthMask & 4u) > 0 )
			{
				FLastAuthMask = (AuthMask & ~4u);
				SSH1SendAuthPassword();
			}
			else if ((AuthMask & 8u) > 0 )
			{
				FCurrentRSAAuth = 8;
				FLastAuthMask = (AuthMask & ~8u);
				SSH1EstablishAuthRhostsRSA(0);
			}
			else
			{
				DoError(10);
				CloseByError("Authentication failed");
				
			}
		}
		/// <summary>
		/// Fires the success event, then finds the first shell or command tunnel: type 1 for a
		/// shell, 2 for a command, 3 when neither exists. The tunnel's index is kept for the pty
		/// and start-up steps.
		/// </summary>
		protected internal void SSH1LoginCompleted()
		{
			if (FOnAuthenticationSuccess != null)
			{
				FOnAuthenticationSuccess(this);
			}

			FSSH1ShellTunnelIndex = -1;
			FSSH1SessionType = 3;
			if (FTunnelList != null)
			{
				for (int i = 0, loopTo = FTunnelList.Count - 1; i <= loopTo; i++)
				{
					if ( FTunnelList[i] is TElShellSSHTunnel )
					{
						FSSH1SessionType = 1;
						FSSH1ShellTunnelIndex = i;
						break;
					}
					else if ( FTunnelList[i] is TElCommandSSHTunnel )
					{
						FSSH1SessionType = 2;
						FSSH1ShellTunnelIndex = i;
						break;
					}
				}
			}

			// With compression requested, the pty request waits for SSH1CompressionAllowed.
			// Otherwise a shell or command session asks for a pty now, and a session without one
			// goes straight to tunnel set-up.
			if (FRequestCompression)
			{
				SSH1SendRequestCompression();
			}
			else
			{
				if (FSSH1SessionType == 2 || FSSH1SessionType == 1)
				{
					SSH1SendRequestPty();
				}
				else
				{
					SSH1EstablishTunneling(0);
				}
			}
		}
		/// <summary>
		/// Once the pty is granted, tunnel negotiation starts from the first tunnel.
		/// </summary>
		protected internal void SSH1PtyAllocated()
		{
			SSH1EstablishTunneling(0);
		}
		protected internal void SSH1ShellAllocated()
		{
			DoOpenConnection();
		}
		/// <summary>
		/// When the server allows compression, both directions switch to algorithm 1 together after
		/// InitZlib. The pty is requested either way, even for session type 3, where ti stays null
		/// and "vt100" is sent.
		/// </summary>
		protected internal void SSH1CompressionAllowed(bool Allow)
		{
			FUseCompression = Allow;
			if (Allow)
			{
				InitZlib(false);
				FCompressionAlgorithmCS = 1;
				FCompressionAlgorithmSC = 1;
			}
			else
			{
				FCompressionAlgorithmCS = 0;
				FCompressionAlgorithmSC = 0;
			}
			SSH1SendRequestPty();
		}
		/// <summary>
		/// Only a refusal is handled here: the next key in FKeyStorage is tried, and when the keys
		/// run out SSH1EstablishAuthRSA falls back to the remaining methods.
		/// </summary>
		protected internal void SSH1AuthRSAAllowed(bool Allow)
		{
			if (!Allow)
			{
				// Go to another key
				SSH1EstablishAuthRSA(FLastKeyIndex + 1);
			}
		}
		
		protected internal void SSH1AuthRhostsRSAAllowed(bool Allow)
		{
			if (!Allow)
			{
				// Go to another key
				SSH1EstablishAuthRhostsRSA(FLastKeyIndex + 1);
			}
		}
		protected internal void SSH1AuthTISAllowed(bool Allow)
		{
		}
		
		/// <summary>
		/// A refused rhosts login is reported with its method bit, 1, and the next method in
		/// FLastAuthMask is tried.
		/// </summary>
		protected internal void SSH1AuthRhostsAllowed(bool Allow)
		{
			if (!Allow)
			{
				DoAuthenticationFailed(1);
				SSH1ContinueClientAuthentication(FLastAuthMask);
			}
		}
		protected internal void SSH1AuthPasswordAllowed(bool Allow)
		{
			if (!Allow)
			{
				DoAuthenticationFailed(4);
				SSH1ContinueClientAuthentication(FLastAuthMask);
			}
		}
		/// <summary>
		/// FLastTunnelIndex was set by SSH1EstablishTunneling when the request went out. A refusal
		/// only raises an error on that tunnel, and negotiation moves to the next tunnel either
		/// way.
		/// </summary>
		protected internal void SSH1PortForwardAllowed(bool Allow)
		{
			if (!Allow)
			{
				FTunnelList[FLastTunnelIndex].DoError(1, null);
			}

			SSH1EstablishTunneling(FLastTunnelIndex + 1);
			
		}
		protected internal void SSH1X11ForwardAllowed(bool Allow)
		{
			if (!Allow)
			{
				FTunnelList[FLastTunnelIndex].DoError(1, null);
			}

			SSH1EstablishTunneling(FLastTunnelIndex + 1);
			
		}
		protected internal void SSH1AgentForwardAllowed(bool Allow)
		{
			if (!Allow)
			{
				FTunnelList[FLastTunnelIndex].DoError(1, null);
			}

			SSH1EstablishTunneling(FLastTunnelIndex + 1);
		}
		/// <summary>
		/// Negotiates one tunnel per call and waits for the server's answer, whose handler calls
		/// this again with the next index. Tunnel kinds that need no request are skipped by
		/// recursion, and past the end of the list the shell or command is started.
		/// </summary>
		protected internal void SSH1EstablishTunneling(int TunnelIndex)
		{
			SBSSHCommon.TElCustomSSHTunnel tun;
			TElSSHClientTunnelConnection conn;
			FLastTunnelIndex = TunnelIndex;
			if (FTunnelList != null && TunnelIndex < FTunnelList.Count)
			{
				tun = FTunnelList[TunnelIndex];
				if (tun is TElRemotePortForwardSSHTunnel)
				{
					SSH1SendPortForwardRequest((ushort)(tun as TElRemotePortForwardSSHTunnel).Port, (tun as TElRemotePortForwardSSHTunnel).ToHost, 
						(ushort)(tun as TElRemotePortForwardSSHTunnel).ToPort);
				}
				else if (tun is TElX11ForwardSSHTunnel)
				{
					SSH1SendX11RequestForwarding();
				}
				else if (tun is TElAuthenticationAgentSSHTunnel)
				{
					SSH1SendAgentRequestForwarding();
				}
				else
				{
					SSH1EstablishTunneling(TunnelIndex + 1);
				}
			}
			else
			{
				// The shell connection uses 0xFFFFFFFF for both channels, the value
				// SSH1SendTunnelData checks to send its data as standard input.
				if (FSSH1SessionType == 1)
				{
					SSH1SendExecShell();

					// set up local tunnel entry
					conn = new TElSSHClientTunnelConnection();
					conn.Tunnel = FTunnelList[FSSH1ShellTunnelIndex];
					conn.SetParent(this);
					conn.SetLocalChannel(0xFFFFFFFF);
					conn.SetRemoteChannel(0xFFFFFFFF);
					conn.SetInternalType(3);
					FChannels.Add(conn);
					conn.Tunnel.ConnectionsList.Add(conn);

					FTunnelList[FSSH1ShellTunnelIndex].DoOpen(conn);
					
					// session initialized successfully
					DoOpenConnection();
				}
				else if (FSSH1SessionType == 2)
				{
					// Set up the same way as the shell branch, except that it starts the tunnel's
					// Command and marks the connection with internal type 2 instead of 3.
					SSH1ExecuteCommand((FTunnelList[FSSH1ShellTunnelIndex] as TElCommandSSHTunnel).Command);


					// set up local tunnel entry
					conn = new TElSSHClientTunnelConnection();
					conn.Tunnel = FTunnelList[FSSH1ShellTunnelIndex];
					conn.SetParent(this);
					conn.SetLocalChannel(0xFFFFFFFF);
					conn.SetRemoteChannel(0xFFFFFFFF);
					conn.SetInternalType(2);
					FChannels.Add(conn);
					conn.Tunnel.AddConnection(conn);

					FTunnelList[FSSH1ShellTunnelIndex].DoOpen(conn);

					// session initialized successfully
					DoOpenConnection();
				}
				else
				{
					// session initialized, but no pty requested
					DoOpenConnection();
				}
			}
		}
		/// <summary>
		/// Offers key KeyIndex and records it in FLastKeyIndex so a refusal resumes at the next
		/// key. Null keys are skipped, and keys whose Algorithm is not 0 are handled as refused.
		/// With no keys left, method bit 2 is reported failed and the remaining methods are tried.
		/// </summary>
		protected internal void SSH1EstablishAuthRSA(int KeyIndex)
		{
			SBSSHKeyStorage.TElSSHKey key;
			FLastKeyIndex = KeyIndex;
			if (FKeyStorage != null && KeyIndex < FKeyStorage.Count)
			{
				key = FKeyStorage[KeyIndex];
				if (key == null)
				{
					SSH1EstablishAuthRSA(KeyIndex + 1);
					return;
				}
				if (key.Algorithm == 0)
				{
					SSH1SendAuthRSA(key.RSAPublicModulus, key.RSAPublicModulus != null ? key.RSAPublicModulus.Length : 0);
				}
				else
				{
					SSH1AuthRSAAllowed(false);
				}
			}
			else
			{
				DoAuthenticationFailed(2);
				SSH1ContinueClientAuthentication(FLastAuthMask);
				
			}
		}
		/// <summary>
		/// Same key walk for rhosts-RSA, sending both modulus and exponent; running out of keys
		/// reports method bit 8.
		/// </summary>
		protected internal void SSH1EstablishAuthRhostsRSA(int KeyIndex)
		{
			SBSSHKeyStorage.TElSSHKey key;
			FLastKeyIndex = KeyIndex;
			if (FKeyStorage != null && KeyIndex < FKeyStorage.Count)
			{
				key = FKeyStorage[KeyIndex];
				if (key == null)
				{
					SSH1EstablishAuthRhostsRSA(KeyIndex + 1);
				}
				else if (key.Algorithm == 0)
				{
					SSH1SendAuthRhostsRSA(key.RSAPublicModulus, key.RSAPublicModulus != null ? key.RSAPublicModulus.Length : 0,
						key.RSAPublicExponent, key.RSAPublicExponent != null ? key.RSAPublicExponent.Length : 0);
				}
				else
				{
					SSH1AuthRhostsRSAAllowed(false);
				}
			}
			else
			{
				DoAuthenticationFailed(8);
				SSH1ContinueClientAuthentication(FLastAuthMask);
			}
			
		}
		
		/// <summary>
		/// The local side is marked closed before the close message is sent to the remote channel.
		/// </summary>
		protected internal void SSH1CloseTunnel(TElSSHClientTunnelConnection Tunnel)
		{
			Tunnel.SetLocalChannelClosed(true);
			SSH1SendChannelClose(Tunnel.GetRemoteChannel());

		}
		protected internal void SSH1ExecuteCommand(string Command)
		{
			SSH1SendExecCmd(SBUtils.__Global.BytesOfString(Command));
		}
	}
}
