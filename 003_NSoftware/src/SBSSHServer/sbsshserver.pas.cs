/*
 * Parses the SSH connection-layer messages a client sends to the server: channel open, open
 * failure, extended data, EOF, close, channel requests, window adjustments and global requests.
 * Each method gets the raw message in Buffer and its length in Size. It reads fields at fixed
 * offsets after the message-type byte at index 0 and finds the channel by the server's local
 * channel number. A field that fails to parse goes through DefaultExceptionHandler, which may
 * rethrow; otherwise the method reports error 6 and closes the connection with "Invalid packet".
 * Accepted opens and requests first ask a DoBefore hook, then send the reply, and only after that
 * raise the matching On event.
 */
using System;
using System.Security.Cryptography;

#pragma warning disable CS0109

namespace SBSSHServer
{
	public partial class TElSSHServer : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Hands the payload of an extended-data message to the channel's DoExtendedData once the
		/// announced length is shown to fit in the buffer. If no connection matches the channel
		/// number, the length is still checked but the payload is dropped without an error.
		/// </summary>
		protected internal void SSH2ParseClientChannelExtendedData(byte[] Buffer, int Size)
		{
			uint ChannelID, DataType;
			TElSSHServerTunnelConnection CInfo = default(TElSSHServerTunnelConnection);
			byte[] Data = null;
			// The raw message is dumped only when a dumper is installed with a level above
			// ddlNone.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelExtendedData", Buffer, 0, Size);
			}
			try
			{
				// The channel number sits right after the one-byte message type, and a failed read
				// here ends the connection before any lookup.
				ChannelID = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
			// The lookup happens before the remaining fields are validated, but its result is used
			// only after the length check below has passed.
			CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
			try
			{
				// The uint32 at offset 5 is read and discarded, so only its presence is checked.
				// Despite the variable name, the value at offset 9 is the byte count of the
				// payload that starts at offset 13.
				SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
				DataType = SBSSHUtils.__Global.ReadLength(Buffer, 9, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
			// The arithmetic is done in long, so a buffer shorter than 13 bytes gives a negative
			// limit instead of wrapping in an unsigned comparison. Example: Size 20 with a 30-byte
			// Buffer leaves 20 - 13 = 7 payload bytes, so a count of 8 is rejected and a count of
			// 7 copies bytes 13 to 19.
			if ((long)DataType > (long)Math.Min(Size, (Buffer != null) ? Buffer.Length : 0) - 13)
			{
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
			if (CInfo != null)
			{
				// Data is a new array of exactly DataType bytes, and the local reference to it is
				// released once DoExtendedData returns.
				SBUtils.__Global.SetLength(ref Data, (int)DataType);
				SBUtils.__Global.SBMove(Buffer, 13, Data, 0, (int)DataType);
				CInfo.DoExtendedData(Data);
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}

		/// <summary>
		/// Handles a client's channel open for the "session", "direct-tcpip" and "x11" types. An
		/// accepted open creates a local channel, records the peer's channel number, window and
		/// packet limit, sends a confirmation and then raises the type's event. A refused open gets
		/// a failure reply that carries the status code and text.
		/// </summary>
		protected internal void SSH2ParseClientChannelOpen(byte[] Buffer, int Size)
		{
			string ChannelType = null;
			string Host = null;
			string OrigHost = null;
			int Port, OrigPort;
			uint RemoteChannel, WindowSize, MaxPacketSize;
			int ptr;
			TElSSHServerTunnelConnection CInfo = default(TElSSHServerTunnelConnection);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				DoDebug("Executing SSH2ParseClientChannelOpen", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelOpen", Buffer, 0, Size);
			}
			try
			{
				try
				{
					ChannelType = SBUtils.__Global.StringOfBytes(SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size));
					// The fixed fields follow the type string's 4-byte length prefix and its
					// characters, so the peer channel is at 5 + length and the window at 9 +
					// length. Example: "session" (7) puts the peer channel at 12, the window at 16
					// and the maximum packet size at 20, which leaves ptr at 24 for type-specific
					// fields. This assumes each character of ChannelType came from one byte.
					RemoteChannel = SBSSHUtils.__Global.ReadLength(Buffer, 5 + ((ChannelType != null) ? ChannelType.Length : 0), Size);
					ptr = 9 + ((ChannelType != null) ? ChannelType.Length : 0);
					WindowSize = SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
					ptr += 4;
					MaxPacketSize = SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
					ptr += 4;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
					this.DoError(6);
					this.CloseByError(2, "Invalid packet");
					return;
				}
				// Any channel type not matched below gets an open failure reply.
				if (ChannelType == "session")
				{
					// Status code 1 and "Forbidden" are set before the hook runs, so code run from
					// DoBeforeOpenSession can overwrite either value. Whatever is left is what the
					// failure reply sends when the hook refuses.
					FAdditionalSettings.FOperationStatusCode = 1;
					FAdditionalSettings.FOperationStatusString = "Forbidden";
					if (DoBeforeOpenSession())
					{
						CInfo = null;
						// SSH2CreateChannel fills CInfo through the ref parameter, and CInfo is
						// set to null first so no earlier value is passed in. The peer's numbers
						// are copied in before the confirmation reads them.
						SSH2CreateChannel(null, ref CInfo);
						CInfo.RemoteChannel = RemoteChannel;
						CInfo.WindowSize = WindowSize;
						CInfo.MaxPacketSize = (int)MaxPacketSize;
						// FSessionRequested marks a session channel. The shell, exec, subsystem
						// and pty-req branches of SSH2ParseClientChannelRequest accept a request
						// only on a channel with this flag.
						CInfo.FSessionRequested = true;
						// The confirmation advertises the server's own LocalWindowSize, while
						// WindowSize above holds the client's window, which limits data the server
						// sends.
						SSH2SendChannelOpenConfirmation(CInfo.RemoteChannel, CInfo.LocalChannel, CInfo.LocalWindowSize, CInfo.MaxPacketSize);
						// After open session...
						if (FOnOpenSession != null)
							FOnOpenSession(this, CInfo);
					}
					else
					{
						SSH2SendChannelOpenFailure(RemoteChannel, FAdditionalSettings.FOperationStatusCode, SBStrUtils.__Global.StrToUTF8(FAdditionalSettings.FOperationStatusString), SBUtils.__Global.EmptyArray());
					}
				}
				else if (ChannelType == "direct-tcpip")
				{
					try
					{
						// A direct-tcpip open carries the target host and port, then the
						// originator host and port. ptr moves by 4 plus the length after each
						// string and by 4 after each port.
						Host = SBSSHUtils.__Global.ReadString(Buffer, ptr, Size);
						ptr += 4 + ((Host != null) ? Host.Length : 0);
						Port = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
						ptr += 4;
						OrigHost = SBSSHUtils.__Global.ReadString(Buffer, ptr, Size);
						ptr += 4 + ((OrigHost != null) ? OrigHost.Length : 0);
						OrigPort = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					FAdditionalSettings.FOperationStatusCode = 1;
					FAdditionalSettings.FOperationStatusString = "Forbidden";
					// FSessionRequested stays unset on forwarding channels, so later shell, exec,
					// subsystem or pty-req requests on them are refused.
					if (DoBeforeOpenClientForwarding(Host, (int)Port, OrigHost, (int)OrigPort))
					{
						CInfo = null;
						SSH2CreateChannel(null, ref CInfo);
						CInfo.RemoteChannel = RemoteChannel;
						CInfo.WindowSize = WindowSize;
						CInfo.MaxPacketSize = (int)MaxPacketSize;
						SSH2SendChannelOpenConfirmation(CInfo.RemoteChannel, CInfo.LocalChannel, CInfo.LocalWindowSize, CInfo.MaxPacketSize);
						if (FOnOpenClientForwarding != null)
							FOnOpenClientForwarding(this, CInfo, Host, (int)Port, OrigHost, (int)OrigPort);
					}
					else
					{
						SSH2SendChannelOpenFailure(RemoteChannel, FAdditionalSettings.FOperationStatusCode, SBStrUtils.__Global.StrToUTF8(FAdditionalSettings.FOperationStatusString), SBUtils.__Global.EmptyArray());
					}
				}
				else if (ChannelType == "x11")
				{
					// checking for x11 channel open
					try
					{
						// An x11 open carries only the originator address and port, and ptr is not
						// advanced past the port because nothing follows it.
						Host = SBSSHUtils.__Global.ReadString(Buffer, ptr, Size);
						ptr += 4 + ((Host != null) ? Host.Length : 0);
						Port = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					FAdditionalSettings.FOperationStatusCode = 1;
					FAdditionalSettings.FOperationStatusString = "Forbidden";
					if (DoBeforeOpenX11Forwarding(Host, (int)Port))
					{
						CInfo = null;
						SSH2CreateChannel(null, ref CInfo);
						CInfo.RemoteChannel = RemoteChannel;
						CInfo.WindowSize = WindowSize;
						CInfo.MaxPacketSize = (int)MaxPacketSize;
						SSH2SendChannelOpenConfirmation(CInfo.RemoteChannel, CInfo.LocalChannel, CInfo.LocalWindowSize, CInfo.MaxPacketSize);
						if (FOnOpenX11Forwarding != null)
							FOnOpenX11Forwarding(this, CInfo, Host, (int)Port);
					}
					else
					{
						SSH2SendChannelOpenFailure(RemoteChannel, FAdditionalSettings.FOperationStatusCode, SBStrUtils.__Global.StrToUTF8(FAdditionalSettings.FOperationStatusString), SBUtils.__Global.EmptyArray());
					}
				}
				else
				{
					// Unmatched types skip every hook and get reason 3 with the text "Unknown
					// channel type", and no channel is created.
					SSH2SendChannelOpenFailure(RemoteChannel, 3, SBStrUtils.__Global.StrToUTF8("Unknown channel type"), SBUtils.__Global.EmptyArray());
				}
			}
			finally 
			{
				// The finally runs on every exit, including the early returns after a parse error.
				SBUtils.__Global.ReleaseString(ref ChannelType);
				SBUtils.__Global.ReleaseString(ref Host);
				SBUtils.__Global.ReleaseString(ref OrigHost);
			}
		}

		/// <summary>
		/// Handles the client's refusal of a channel the server tried to open. The recipient
		/// channel at offset 1 is the server's local number, the uint32 at offset 5 is read but not
		/// kept, and the string at offset 9 goes only to DoDataDebug.
		/// </summary>
		protected internal void SSH2ParseClientChannelOpenFailure(byte[] Buffer, int Size)
		{
			uint LocalChannel;
			byte[] TmpData = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				DoDebug("Executing SSH2ParseClientChannelOpenFailure", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelOpenFailure", Buffer, 0, Size);
			}
			try
			{
				try
				{
					LocalChannel = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
					SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
					TmpData = SBSSHUtils.__Global.ReadBuffer(Buffer, 9, Size);
					if (((TmpData != null) ? TmpData.Length : 0) > 0)
						DoDataDebug(TmpData);
					TElSSHServerTunnelConnection Tmp = SSH2GetTunnelConnectionByLocalChannel(LocalChannel);
					if (Tmp != null)
					{
						// once tunnel open failed event is called destroy the channel
						if (FOnServerForwardingFailed != null)
							FOnServerForwardingFailed(this, Tmp.Data);
						// The channel is removed from FChannels and the event gets Tmp.Data before
						// this point. While FLockFlag is set, the object is only marked with
						// FDirtyFlag instead of being freed here.
						FChannels.Remove(Tmp);
						if (Tmp.FLockFlag)
						{
							Tmp.FDirtyFlag = true;
						}
						else
						{
							object TempObj = Tmp;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							Tmp = (TElSSHServerTunnelConnection)TempObj;
						}
					}
					else
					{
						// An open failure for a channel number the server does not know is treated
						// as a protocol error. The return passes through the finally, which
						// releases TmpData.
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref TmpData);
				}
			}
			catch (Exception E)
			{
				// This outer catch also receives exceptions from FOnServerForwardingFailed and
				// from the removal, so a failing handler also ends the connection as an invalid
				// packet.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
		}

		/// <summary>
		/// Passes a client EOF to the channel. If DoEOF leaves its ref flag true, the server sends
		/// its own close and marks the local side closed.
		/// </summary>
		protected internal void SSH2ParseClientChannelEOF(byte[] Buffer, int Size)
		{
			uint ChannelID;
			TElSSHServerTunnelConnection CInfo;
			bool Dummy = false;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				DoDebug("Executing SSH2ParseClientChannelEOF", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelEOF", Buffer, 0, Size);
			}
			try
			{
				ChannelID = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
			CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
			if (CInfo == null)
			{
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
			// EOF is ignored on a channel whose local side is already closed, so this method never
			// sends a second close for it.
			if (!CInfo.LocalChannelClosed)
			{
				CInfo.DoEOF(ref Dummy);
				if (Dummy)
				{
					SSH2SendChannelClose(CInfo.RemoteChannel);
					CInfo.LocalChannelClosed = true;
				}
			}
		}

		protected internal void SSH2ParseClientChannelClose(byte[] Buffer, int Size)
		{
			uint ChannelID;
			TElSSHServerTunnelConnection CInfo;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				DoDebug("Executing SSH2ParseClientChannelClose", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelClose", Buffer, 0, Size);
			}
			try
			{
				ChannelID = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
			CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
			if (CInfo == null)
			{
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
			// RemoteChannelClosed is set first, the server answers with its own close only if it
			// has not sent one already, and the channel is destroyed either way. Example: if an
			// earlier EOF made the server close its side, the client's close leads straight to
			// SSH2DestroyChannel with no second close message.
			CInfo.RemoteChannelClosed = true;
			if (!CInfo.LocalChannelClosed)
			{
				SSH2SendChannelClose(CInfo.RemoteChannel);
				CInfo.LocalChannelClosed = true;
			}
			SSH2DestroyChannel(CInfo);
		}

		/// <summary>
		/// Dispatches a channel request by comparing the request-type bytes with the known
		/// constants, then parses the request and asks its hook. It sends success or failure if the
		/// client wants a reply, and finally raises the open event for an accepted shell, exec or
		/// subsystem.
		/// </summary>
		protected internal void SSH2ParseClientChannelRequest(byte[] Buffer, int Size)
		{
			uint ChannelID, OriginatorPort;
			bool WantReply;
			byte[] RequestType = null;
			byte[] Sig = null;
			byte[] tmpBytes;
			byte[] Command = null;
			bool SingleConnection;
			int ptr;
			string ReqTypeS = null;
			string OriginatorHost = null;
			string StrParam;
			string Subsystem = null;
			int PacketWidthPix, PacketHeightPix, PacketRows, PacketCols;
			TElSSHServerTunnelConnection CInfo;
			TSSHChannelType RequestChannelType = default(TSSHChannelType);
			byte[] TmpValue = null;
			byte[] TermInfo = null;
			RequestChannelType = TSSHChannelType.ctNone;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				DoDebug("Executing SSH2ParseClientChannelRequest", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelRequest", Buffer, 0, Size);
			}
			try
			{
				try
				{
					ChannelID = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
					RequestType = SBSSHUtils.__Global.ReadBuffer(Buffer, 5, Size);
					// The want-reply byte sits at 9 + type length and request data starts at 10 +
					// type length, which is why each branch below sets ptr there. Example: a
					// 5-byte type puts want-reply at 14 and the data at 15.
					WantReply = SBSSHUtils.__Global.ReadBoolean(Buffer, 9 + ((RequestType != null) ? RequestType.Length : 0), Size);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
					this.DoError(6);
					this.CloseByError(2, "Invalid packet");
					return;
				}
				// RequestParsed chooses between the success and failure replies. OpenRequested
				// records that a shell, exec or subsystem hook was asked, and the open event needs
				// both to be true.
				bool RequestParsed = false;
				bool OpenRequested = false;
				CInfo = null;
				if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_ENV))
				{
					// An env request carries a name string and then a value string. The pair is
					// passed on only if the channel exists, but RequestParsed is set to true
					// either way.
					ptr = 10 + ((RequestType != null) ? RequestType.Length : 0);
					try
					{
						tmpBytes = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
						ReqTypeS = DecodeString(tmpBytes);
						ptr += 4 + ((tmpBytes != null) ? tmpBytes.Length : 0);
						tmpBytes = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
						StrParam = DecodeString(tmpBytes);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					if (CInfo != null)
						DoEnvironmentVariableReceived(CInfo, ReqTypeS, StrParam);
					RequestParsed = true;
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_SHELL))
				{
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					RequestParsed = false;
					RequestChannelType = TSSHChannelType.ctShell;
					// A shell is considered only on a session channel that has not yet started a
					// shell, exec or subsystem. A channel that has already started one just gets a
					// failure reply. An unknown or non-session channel closes the connection, and
					// processing still goes on to the reply step below.
					if ((CInfo != null) && (!CInfo.FSessionCompleted) && CInfo.FSessionRequested)
					{
						OpenRequested = true;
						RequestParsed = DoBeforeOpenShell(CInfo);
					}
					else
					{
						if ((CInfo != null) && CInfo.FSessionCompleted)
						{
							RequestParsed = false;
						}
						else
						{
							this.CloseByError(2, "Invalid channel ID");
						}
					}
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_EXEC))
				{
					ptr = 10 + ((RequestType != null) ? RequestType.Length : 0);
					try
					{
						Command = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
						ReqTypeS = DecodeString(Command);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					RequestChannelType = TSSHChannelType.ctCommand;
					// Unlike shell, an exec request on an unknown or non-session channel only gets
					// a failure reply; the connection stays open.
					if ((CInfo != null) && (!CInfo.FSessionCompleted) && CInfo.FSessionRequested)
					{
						OpenRequested = true;
						RequestParsed = DoBeforeOpenCommand(CInfo, ReqTypeS);
					}
					else
					{
						RequestParsed = false;
					}
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_SUBSYSTEM))
				{
					try
					{
						Command = SBSSHUtils.__Global.ReadBuffer(Buffer, 10 + ((RequestType != null) ? RequestType.Length : 0), Size);
						Subsystem = DecodeString(Command);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					RequestParsed = false;
					if ((CInfo != null) && (!CInfo.FSessionCompleted) && CInfo.FSessionRequested)
					{
						RequestChannelType = TSSHChannelType.ctSubsystem;
						// The subsystem name must be in FAllowedSubsystems before
						// DoBeforeOpenSubsystem is asked. A name outside that list fails without
						// reaching the hook and without setting OpenRequested.
						if (FAllowedSubsystems.IndexOf(Subsystem) >= 0)
						{
							OpenRequested = true;
							RequestParsed = DoBeforeOpenSubsystem(CInfo, Subsystem);
						}
						else
						{
							RequestParsed = false;
						}
					}
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_WINDOW_CHANGE))
				{
					ptr = 10 + ((RequestType != null) ? RequestType.Length : 0);
					try
					{
						// The four dimensions are consecutive uint32 values: columns, rows, pixel
						// width and pixel height.
						PacketCols = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
						PacketRows = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr + 4, Size);
						PacketWidthPix = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr + 8, Size);
						PacketHeightPix = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr + 12, Size);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					if (CInfo != null)
						CInfo.DoWindowChanged(PacketCols, PacketRows, PacketWidthPix, PacketHeightPix);
					// WantReply is cleared, so a window change never gets a reply, whatever the
					// client asked.
					WantReply = false;
					RequestParsed = true;
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_SIGNAL))
				{
					try
					{
						// A signal request that asks for a reply is sent into the catch by
						// RaiseSilentException. It then ends the connection as an invalid packet
						// unless the default handler rethrows.
						if (WantReply)
						{
							RaiseSilentException();
						}
						Sig = SBSSHUtils.__Global.ReadBuffer(Buffer, 10 + ((RequestType != null) ? RequestType.Length : 0), Size);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					// For a signal, RequestParsed only reflects whether the channel exists.
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					if (CInfo != null)
						RequestParsed = true;
					else
						RequestParsed = false;
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_X11_REQ))
				{
					ptr = 10 + ((RequestType != null) ? RequestType.Length : 0);
					try
					{
						// The x11 request data is a boolean byte, two length-prefixed strings and
						// a uint32, and the boolean moves ptr by one byte. No channel is looked up
						// here, so acceptance depends only on DoX11ForwardingRequest.
						SingleConnection = SBSSHUtils.__Global.ReadBoolean(Buffer, ptr, Size);
						ptr = ptr + 1;
						ReqTypeS = SBSSHUtils.__Global.ReadString(Buffer, ptr, Size);
						ptr += 4 + ((ReqTypeS != null) ? ReqTypeS.Length : 0);
						OriginatorHost = SBSSHUtils.__Global.ReadString(Buffer, ptr, Size);
						ptr += 4 + ((OriginatorHost != null) ? OriginatorHost.Length : 0);
						OriginatorPort = SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					RequestParsed = DoX11ForwardingRequest(SingleConnection, ReqTypeS, OriginatorHost, (int)OriginatorPort);
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_KEEPALIVE))
				{
					// Keepalive requests are always refused, so a client that wants a reply gets a
					// failure reply.
					RequestParsed = false;
				}
				else if (SBUtils.__Global.CompareContent(RequestType, SBSSHConstants.__Global.SSH_CONST_BUF_PTY_REQ))
				{
					// A pty-req carries a terminal type string, four uint32 dimensions and an
					// encoded modes string. All of them are written into the FTermInfo field
					// before the channel is checked, so each pty-req overwrites what an earlier
					// one left there.
					ptr = 10 + ((RequestType != null) ? RequestType.Length : 0);
					try
					{
						// read the terminal type
						TermInfo = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
						ptr += 4 + ((TermInfo != null) ? TermInfo.Length : 0);
						PacketCols = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
						PacketRows = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr + 4, Size);
						PacketWidthPix = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr + 8, Size);
						PacketHeightPix = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr + 12, Size);
						ptr = ptr + 16;
						// read the modes
						TmpValue = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
						SSH2DecodePtyModes(TmpValue, FTermInfo);
						// fill the terminal structure
						FTermInfo.Cols = PacketCols;
						FTermInfo.Rows = PacketRows;
						FTermInfo.Width = PacketWidthPix;
						FTermInfo.Height = PacketHeightPix;
						FTermInfo.TerminalType = SBUtils.__Global.StringOfBytes(TermInfo);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
						this.DoError(6);
						this.CloseByError(2, "Invalid packet");
						return;
					}
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					if ((CInfo != null) && CInfo.FSessionRequested)
					{
						RequestParsed = DoTerminalRequest(CInfo, FTermInfo);
					}
					else
					{
						RequestParsed = false;
					}
				}
				else
				{
					RequestParsed = false;
				}
				if (WantReply)
				{
					// The channel is looked up again because branches such as x11-req never set
					// CInfo. A reply requested for a channel the server does not know raises error
					// 102 and closes the connection.
					CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
					if (CInfo != null)
					{
						if (RequestParsed)
						{
							SSH2SendChannelSuccess(CInfo.RemoteChannel);
						}
						else
						{
							SSH2SendChannelFailure(CInfo.RemoteChannel);
						}
					}
					else
					{
						this.DoError(102);
						this.CloseByError(2, "Invalid packet");
					}
				}
				// Open events fire only after the reply has gone out and only for an accepted
				// shell, exec or subsystem request. FSessionCompleted is set after the event, so
				// any later start request on the same channel fails.
				if (OpenRequested && (CInfo != null) && RequestParsed)
				{
					// call event
					if ((RequestChannelType == TSSHChannelType.ctShell) && (FOnOpenShell != null))
						FOnOpenShell(this, (CInfo));
					else if ((RequestChannelType == TSSHChannelType.ctCommand) && (FOnOpenCommand != null))
						FOnOpenCommand(this, (CInfo), ReqTypeS);
					else if ((RequestChannelType == TSSHChannelType.ctSubsystem) && (FOnOpenSubsystem != null))
						FOnOpenSubsystem(this, (CInfo), Subsystem);
					CInfo.FSessionCompleted = true;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Sig);
				SBUtils.__Global.ReleaseArray(ref RequestType);
				SBUtils.__Global.ReleaseArray(ref Command);
				SBUtils.__Global.ReleaseString(ref ReqTypeS);
				SBUtils.__Global.ReleaseString(ref OriginatorHost);
				SBUtils.__Global.ReleaseString(ref Subsystem);
				SBUtils.__Global.ReleaseArray(ref TermInfo);
				SBUtils.__Global.ReleaseArray(ref TmpValue);
			}
		}

		/// <summary>
		/// Adds the client's window increment to the channel's send window. The uint addition wraps
		/// in an unchecked context. Example: 0xFFFFFFF0 plus 0x20 gives 0x10.
		/// </summary>
		protected internal void SSH2ParseClientChannelWindowAdjust(byte[] Buffer, int Size)
		{
			uint ChannelID, NewWindowSize;
			TElSSHServerTunnelConnection CInfo;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				DoDebug("Executing SSH2ParseClientChannelWindowAdjust", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelWindowAdjust", Buffer, 0, Size);
			}
			try
			{
				ChannelID = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
				NewWindowSize = SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
				CInfo = SSH2GetTunnelConnectionByLocalChannel(ChannelID);
				if (CInfo != null)
				{
					CInfo.WindowSize = CInfo.WindowSize + NewWindowSize;
					// The empty SendExtendedData and SendData calls run right after the increase,
					// extended data first, so whatever those methods do against WindowSize sees
					// the new value.
					CInfo.SendExtendedData(SBUtils.__Global.EmptyArray());
					CInfo.SendData(SBUtils.__Global.EmptyArray());
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
				this.DoError(6);
				this.CloseByError(2, "Invalid packet");
				return;
			}
		}

		/// <summary>
		/// Handles global requests. tcpip-forward and cancel-tcpip-forward carry an address and a
		/// port, and two keepalive names are answered at once. Any other type gets no reply from
		/// this method.
		/// </summary>
		protected internal void SSH2ParseClientGlobalRequest(byte[] Buffer, int Size)
		{
			string RequestType = null;
			bool WantReply;
			string IP = null;
			int Port;
			int AllocatedPort = 0;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				DoDebug("Executing SSH2ParseClientGlobalRequest", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientGlobalRequest", Buffer, 0, Size);
			}
			try
			{
				Port = 0;
				WantReply = false;
				try
				{
					RequestType = SBUtils.__Global.StringOfBytes(SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size));
					WantReply = SBSSHUtils.__Global.ReadBoolean(Buffer, 5 + ((RequestType != null) ? RequestType.Length : 0), Size);
					if (RequestType == "tcpip-forward" || RequestType == "cancel-tcpip-forward")
					{
						IP = SBUtils.__Global.StringOfBytes(SBSSHUtils.__Global.ReadBuffer(Buffer, 6 + ((RequestType != null) ? RequestType.Length : 0), Size));
						Port = (int)SBSSHUtils.__Global.ReadLength(Buffer, 10 + ((RequestType != null) ? RequestType.Length : 0) + ((IP != null) ? IP.Length : 0), Size);
					}
					else
					{
						// The two keepalive names get opposite replies: success with an empty
						// payload for one and failure for the other. Both replies are sent without
						// checking WantReply.
						if (RequestType == "keep-alive@bitvise.com")
						{
							SSH2SendRequestSuccess(SBUtils.__Global.EmptyArray());
						}
						else
						{
							if (RequestType == "keepalive@openssh.com")
							{
								SSH2SendRequestFailure();
							}
						}
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
					this.DoError(6);
					this.CloseByError(2, "Invalid packet");
					return;
				}
				if (RequestType == "tcpip-forward")
				{
					bool Parsed = DoServerForwardingRequest(IP, (int)Port, ref AllocatedPort);
					// A success reply is sent only when the client asked for port 0, the hook
					// accepted and a reply was wanted, and it carries AllocatedPort as a 4-byte
					// value. A request for a fixed port gets no reply from here, whatever
					// DoServerForwardingRequest returned.
					if (Port == 0 && Parsed && WantReply)
						SSH2SendRequestSuccess(SBUtils.__Global.GetBytes32((uint)AllocatedPort));
				}
				else if (RequestType == "cancel-tcpip-forward")
				{
					// A cancellation sends no reply from this method, and WantReply is not
					// checked.
					DoServerForwardingCancel(IP, (int)Port);
				}
			}
			finally 
			{
				SBUtils.__Global.ReleaseString(ref RequestType);
				SBUtils.__Global.ReleaseString(ref IP);
			}
		}
	}
}
