/*
 * Decodes SSH-2 messages from the server for the client. Each SSH2ParseServer* method reads its
 * fields from Buffer, starting at offset 1 or later, using the SBSSHUtils readers. It then updates
 * client state, raises events, or sends follow-up requests. Where a reader throws and
 * DefaultExceptionHandler returns false, the method reports error 6 and closes the connection with
 * "Invalid packet"; if the handler returns true, the exception propagates. The authentication
 * handlers share FSSH2EnabledAuthTypes, FSSH2LastUserauthMethod, FSSH2LastKeyIndex and
 * FSSH2AuthTypesStr and loop back through SSH2ContinueAuthentication. The channel handlers find a
 * connection by its local channel, advance its InternalState, and use
 * SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1) to move on to the next tunnel.
 */
namespace SBSSHClient
{
	using System;
	
	using SBUtils;
	
	using SBx509;
	using SBRSA;
	using SBDSA;
	using SBSSHCommon;
	
	using SBSSHConstants;
	using SBSSHKeyStorage;
	using SBConstants;
	using SBSSHPacketQueue;
	using SBSSHUtils;
	using SBStringList;
	
	using SBSSHFileCommon;
	/// <summary>
	/// Implements SSH client component.
	/// </summary>
	public partial class TElSSHClient : TElSSHClass
	{
		/// <summary>
		/// Passes the text of a server debug message to DoDataDebug as a separate byte array and
		/// ignores the remaining fields.
		/// </summary>
		protected internal void SSH2ParseServerDebug(byte[] Buffer, int Size)
		{
			int len;
			byte[] buf = null;
			TElSSHClient self = this;

			try
			{
				{
					// Offset 2 skips the message-type byte and the one-byte always-display flag,
					// so this reads the length prefix of the message text; the text itself begins
					// at offset 6.
					len = (int)SBSSHUtils.__Global.ReadLength(Buffer, 2, Size);
				}
			}
			catch (Exception E)
			{
				// When the handler returns true the exception is rethrown; otherwise the error is
				// reported, the connection is closed, and the method stops before any event is
				// raised.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
				{
					DoError(6);
					CloseByError("Invalid packet");
					return;
				}
			}

			if (Size < len + 4)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			// The copy is released in the finally block as soon as DoDataDebug returns or throws.
			SBUtils.__Global.SetLength(ref buf, len);
			SBUtils.__Global.SBMove(Buffer, 6, buf, 0, len);
			try
			{
				{
					DoDataDebug(buf);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		/// <summary>
		/// Reacts to the server's service-accept reply; it starts client authentication only when
		/// that reply names the user authentication service.
		/// </summary>
		protected internal void SSH2ParseServerServiceAccept(byte[] Buffer, int Size)
		{
			byte[] name = null;
			TElSSHClient self = this;

			try
			{
				{
					name = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
				{
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerServiceAccept", "No service name provided");
					// A missing or unreadable service name is not treated as an error: the name
					// falls back to "ssh-userauth" and processing continues as if the server had
					// sent it.
					name = SBUtils.__Global.BytesOfString("ssh-userauth");
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerServiceAccept", SBStrUtils.__Global.UTF8ToStr(name));
			try
			{
				{
					// Both conditions must hold: the name must match byte for byte and
					// FSSH2ClientLastMessage must equal 5. Otherwise the packet is logged and
					// dropped with no reply.
					if (((SBUtils.__Global.CompareContent(name, SBUtils.__Global.BytesOfString("ssh-userauth")))) && (FSSH2ClientLastMessage == 5))
						self.SSH2StartClientAuthentication();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref name);
			}
		}

		/// <summary>
		/// Handles authentication success; the packet body is not read. The order matters: the flag
		/// is set before the success event and DoOpenConnection, so handlers already see the client
		/// as authenticated.
		/// </summary>
		protected internal void SSH2ParseServerUserauthSuccess(byte[] Buffer, int Size)
		{
			TElSSHClient self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthSuccess", "");
			FSSH2AuthenticationPassed = true;
			// Zlib is initialised as soon as either direction has negotiated compression algorithm
			// 2. The other direction's value does not matter.
			if ((FSSH2Params.CompAlgorithmCS == 2) || (FSSH2Params.CompAlgorithmSC == 2))
			{
				self.InitZlib(true);
			}
			if (FOnAuthenticationSuccess != null)
				FOnAuthenticationSuccess(this);
			DoOpenConnection();
			// Clearing FKexInitSent just before sessions are opened lets a later key exchange send
			// its own init message again.
			FKexInitSent = false;
			self.SSH2EstablishInteractiveSessions();
		}

		/// <summary>
		/// Handles authentication failure. It decides whether the last tried method may be tried
		/// again, raises failure or start events, and hands the server's list of methods to
		/// SSH2ContinueAuthentication.
		/// </summary>
		protected internal void SSH2ParseServerUserauthFailure(byte[] Buffer, int Size)
		{
			int NObits, i, index;
			string AuthMethods = null;
			bool partial;
			TElSSHClient self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthFailure", "");
			// The whole raw packet, type byte included, is kept in FSSH2UserauthServerAlgs,
			// replacing any earlier contents.
			SBUtils.__Global.SetLength(ref FSSH2UserauthServerAlgs, Size);
			SBUtils.__Global.SBMove(Buffer, 0, FSSH2UserauthServerAlgs, 0, Size);
			try
			{
				try
				{
					{
						AuthMethods = SBSSHUtils.__Global.ReadString(Buffer, 1, Size);
						// The partial-success flag follows the list: 1 type byte, 4 length bytes,
						// then the list. For example, "publickey,password" (18 characters) puts
						// the flag at index 23. The offset assumes each character of the list took
						// one byte.
						index = SIZE_OF_INT32 + 1 + ((AuthMethods != null) ? (AuthMethods.Length) : (0));
						partial = SBSSHUtils.__Global.ReadBoolean(Buffer, index, Size);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					else
					{
						DoError(6);
						CloseByError("Invalid packet");
						return;
					}
				}
				// Methods 4 and 16 are retried until FAuthAttempts failures have been counted.
				// With FAuthAttempts = 3, the third failure clears that method's bit and resets
				// the counter to 0. The failed event fires only when the server did not report
				// partial success.
				if (((FSSH2LastUserauthMethod == 4) || (FSSH2LastUserauthMethod == 16)))
				{
					FAuthAttemptsDone++;
					if (FAuthAttemptsDone >= FAuthAttempts)
					{
						// Methods 2 and 8, in the branches below, lose their bit only once no key
						// storage exists or FSSH2LastKeyIndex has passed its Count, so every
						// stored key gets a turn first.
						FSSH2EnabledAuthTypes &= (uint)(~FSSH2LastUserauthMethod);
						FAuthAttemptsDone = 0;
					}
					if (!(partial))
						self.DoAuthenticationFailed(FSSH2LastUserauthMethod);
				}
				else if ((((FSSH2LastUserauthMethod == 2)) && (((FKeyStorage == null) || (FSSH2LastKeyIndex > FKeyStorage.Count)))))
					FSSH2EnabledAuthTypes &= ~(2u);
				else if ((((FSSH2LastUserauthMethod == 8)) && (((FKeyStorage == null) || (FSSH2LastKeyIndex > FKeyStorage.Count)))))
					FSSH2EnabledAuthTypes &= ~(8u);
				else if (FSSH2LastUserauthMethod == -1)
				{
					// When the last method is -1, the server's list is turned into a bitmask of
					// the first five known method names. FCurrAuthPriority is reset to the highest
					// priority the indexer returns for those five.
					NObits = 0;
					FCurrAuthPriority = 0;
					for (i = 0; i <= 4; i++)
					{
						// A name matches wherever it appears in the comma-separated list, since
						// this is a substring search and not a whole-item comparison.
						if (SBStrUtils.__Global.StringIndexOf(AuthMethods, __Global.AuthTypeNames[i]) >= 0)
						{
							NObits |= __Global.AuthTypeConsts[i];
						}
						if (self[__Global.AuthTypeConsts[i]] > FCurrAuthPriority)
						{
							FCurrAuthPriority = self[__Global.AuthTypeConsts[i]];
						}
					}
					self.DoAuthenticationStart(NObits);
				}
				// The list is stored so that SSH2ParseServerUserauthPasswdChangeReq can later
				// resume authentication without this packet.
				FSSH2AuthTypesStr = AuthMethods;
				self.SSH2ContinueAuthentication(AuthMethods);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref AuthMethods);
			}
		}

		/// <summary>
		/// Extracts the banner text and its language tag as raw bytes and passes both to FOnBanner.
		/// Both arrays are released after the event returns.
		/// </summary>
		protected internal void SSH2ParseServerUserauthBanner(byte[] Buffer, int Size)
		{
			int index;
			byte[] banner = null;
			byte[] lang = null;
			TElSSHClient self = this;
			try
			{
				try
				{
					{
						index = 1;
						banner = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						// The second string starts after the first one's 4-byte length prefix. A
						// 10-byte banner read at index 1 puts the language tag at 1 + 10 + 4 = 15.
						index += ((banner != null) ? (((System.Array)banner).Length) : (0)) + SIZE_OF_INT32;
						lang = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					else
					{
						DoError(6);
						CloseByError("Invalid packet");
						return;
					}
				}
				if (FOnBanner != null)
					FOnBanner(this, banner, lang);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref banner);
				SBUtils.__Global.ReleaseArray(ref lang);
			}
		}

		/// <summary>
		/// Handles the server's acceptance of an offered public key; the packet body is not read.
		/// FSSH2LastKeyIndex is a 1-based index into FKeyStorage, so index 1 means FKeyStorage[0].
		/// </summary>
		protected internal void SSH2ParseServerUserauthPKOK(byte[] Buffer, int Size)
		{
			TElSSHKey key;
			bool retrieveKey;
			TElSSHClient self = this;
			// An index below 1 means no key has been offered, so an acceptance is unexpected and
			// the connection is closed.
			if (FSSH2LastKeyIndex < 1)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			key = FKeyStorage[FSSH2LastKeyIndex - 1];
			if (!(key.IsPrivate))
			{
				// A public-only key gets a chance to be completed by FOnPrivateKeyNeeded. It is
				// signed only if the handler leaves the flag false and the key has become private.
				// Setting the flag true, or leaving the key public, sends the flow to
				// SSH2EstablishAuthPublicKey with the same index instead.
				if (FOnPrivateKeyNeeded != null)
				{
					bool b = false;
					FOnPrivateKeyNeeded(this, key, ref b);
					retrieveKey = ((!(b)) && (key.IsPrivate));
				}
				else
					retrieveKey = false;
			}
			else
				retrieveKey = true;
			if (retrieveKey)
				self.SSH2SendUserauthRequestPublickeySignature();
			else
				self.SSH2EstablishAuthPublicKey(FSSH2LastKeyIndex);
		}

		/// <summary>
		/// Handles a keyboard-interactive prompt request. It decodes the name, the instruction, a
		/// third string and the prompt list, asks FOnAuthenticationKeyboard for answers, and sends
		/// them back. The name and instruction are kept in FKbdIntName and FKbdIntInstruction.
		/// </summary>
		protected internal void SSH2ParseServerUserauthInfoRequest(byte[] Buffer, int Size)
		{
			int maxIndex, index;
			int i;
			byte[] data = null;
			byte[] data1 = null;
			byte[] data2 = null;
			byte[] prompt;
			TElStringList prompts;
			TElStringList rprompts;
			bool[] reply = null;
			TElSSHClient self = this;
			prompts = new TElStringList();
			rprompts = new TElStringList();
			try
			{
				{
					index = 1;
					try
					{
						{
							// Each string is a 4-byte length followed by its bytes, so index
							// advances by length + 4. The third string is read only to skip past
							// it; its contents are not used.
							data = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
							index += ((data != null) ? (((System.Array)data).Length) : (0)) + SIZE_OF_INT32;
							FKbdIntName = self.DecodeString(data);
							data1 = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
							index += ((data1 != null) ? (((System.Array)data1).Length) : (0)) + SIZE_OF_INT32;
							FKbdIntInstruction = self.DecodeString(data1);
							data2 = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
							index += ((data2 != null) ? (((System.Array)data2).Length) : (0)) + SIZE_OF_INT32;
							// maxIndex is the prompt count. The reply array holds one echo flag
							// per prompt, and the same count is passed to
							// SSH2SendUserauthInfoResponse.
							maxIndex = (int)SBSSHUtils.__Global.ReadLength(Buffer, index, Size);
						}
					}
					catch (Exception E1)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E1, InternalObjectID))
							throw;
						else
						{
							DoError(6);
							CloseByError("Invalid packet");
							return;
						}
					}
					// This step moves past the 4-byte prompt count, so the first prompt string
					// starts here.
					index += 4;
					SBUtils.__Global.SetLength(ref reply, maxIndex);
					// Each prompt is a string followed by one boolean byte. A prompt of 8 bytes at
					// index i moves index to i + 12 for its flag and to i + 13 for the next
					// prompt. A count of 0 skips the loop and sends an empty response.
					for (i = 0; i <= maxIndex - 1; i++)
					{
						try
						{
							{
								prompt = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
								index += ((prompt != null) ? (((System.Array)prompt).Length) : (0)) + SIZE_OF_INT32;
								reply[i] = (bool)(SBSSHUtils.__Global.ReadBoolean(Buffer, index, Size));
								index++;
								prompts.Add(self.DecodeString(prompt));
								SBUtils.__Global.ReleaseArray(ref prompt);
							}
						}
						catch (Exception E2)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E2, InternalObjectID))
								throw;
							else
							{
								DoError(6);
								CloseByError("Invalid packet");
								return;
							}
						}
					}
					if (FOnAuthenticationKeyboard != null)
						FOnAuthenticationKeyboard(this, prompts, reply, rprompts);
					// If the event handler supplies no answers and there is exactly one prompt,
					// FPassword is used as the answer. With two or more prompts and no answers, an
					// empty response is sent.
					if ((prompts.Count == 1) && (rprompts.Count == 0))
						rprompts.Add(FPassword);
					self.SSH2SendUserauthInfoResponse(rprompts, maxIndex);
				}
			}
			finally
			{
				// FreeAndNil works on an object reference, so each list goes through a temporary
				// and is assigned back. Both lists are freed on every path, including the early
				// returns inside the loop.
				object tmpObject1 = prompts;
				SBUtils.__Global.FreeAndNil(ref tmpObject1);
				prompts = (TElStringList)tmpObject1;
				tmpObject1 = rprompts;
				SBUtils.__Global.FreeAndNil(ref tmpObject1);
				rprompts = (TElStringList)tmpObject1;
				SBUtils.__Global.SetLength(ref reply, 0);
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref data1);
				SBUtils.__Global.ReleaseArray(ref data2);
			}
		}

		/// <summary>
		/// Handles a server request to change the password. It offers the decoded prompt to
		/// DoPasswordChangeRequest and either resends password authentication with the new password
		/// or drops bit 4 and moves on.
		/// </summary>
		protected internal void SSH2ParseServerUserauthPasswdChangeReq(byte[] Buffer, int Size)
		{
			byte[] PromptData = null;
			string Prompt = null;
			string NewPassword = null;
			TElSSHClient self = this;
			try
			{
				try
				{
					{
						PromptData = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					else
					{
						DoError(6);
						CloseByError("Invalid packet");
						return;
					}
				}
				Prompt = self.DecodeString(PromptData);
				// A true result means the handler supplied NewPassword. The password request is
				// then resent with its change flag set to true.
				if (self.DoPasswordChangeRequest(Prompt, ref NewPassword))
				{
					self.SSH2SendUserauthRequestPassword(true, NewPassword);
				}
				else
				{
					// A refusal disables bit 4 and resumes from the method list saved by the last
					// failure packet. FSSH2AuthTypesStr must therefore already be set.
					FSSH2EnabledAuthTypes &= ~(4u);
					self.SSH2ContinueAuthentication(FSSH2AuthTypesStr);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref PromptData);
				SBUtils.__Global.ReleaseString(ref NewPassword);
				SBUtils.__Global.ReleaseString(ref Prompt);
			}
		}

		/// <summary>
		/// Reads a global request's name, its want-reply flag and any trailing data. When a reply
		/// is wanted, it answers with success only for one specific request name and with failure
		/// for any other.
		/// </summary>
		protected internal void SSH2ParseServerGlobalRequest(byte[] Buffer, int Size)
		{
			int index;
			string name = null;
			byte[] data = null;
			byte[] Reply;
			bool wantReply;
			TElSSHClient self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerGlobalRequest", "");
			try
			{
				try
				{
					{
						name = SBSSHUtils.__Global.ReadString(Buffer, 1, Size);
						if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerGlobalRequest", "Request name : " + name);
						// The flag sits after 1 type byte, the 4-byte length and the name. This
						// assumes one byte per character of the name, as for the list in the
						// failure handler.
						index = SIZE_OF_INT32 + 1 + ((name != null) ? (name.Length) : (0));
						wantReply = SBSSHUtils.__Global.ReadBoolean(Buffer, index, Size);
						if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) && wantReply)
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSHParseServerGlobalRequest", "Reply is requested");
						index++;
						// Trailing data is read only if bytes remain after the flag. A request
						// with nothing after the flag leaves data null.
						if (index < Size)
							data = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					else
					{
						DoError(6);
						CloseByError("Invalid packet");
						return;
					}
				}
				// Requests that do not ask for a reply are never answered, whatever their name.
				if ((name == "ping-mocana-com") && (wantReply))
				{
					Reply = SBUtils.__Global.EmptyArray();
					self.SSH2SendRequestSuccess(Reply);
				}
				else if (wantReply)
					self.SSH2SendRequestFailure();
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref name);
				SBUtils.__Global.ReleaseArray(ref data);
			}
		}

		/// <summary>
		/// Finishes opening a channel. It records the server's channel number, window and packet
		/// limits on the matching connection, then starts the request appropriate to the tunnel
		/// type.
		/// </summary>
		protected internal void SSH2ParseServerChannelOpenConfirmation(byte[] Buffer, int Size)
		{
			uint SrvChannel, ClsChannel, WindowSize, MaxPacketSize;
			TElSSHClientTunnelConnection Connection;
			TElX11ForwardSSHTunnel x11Tunnel;
			TElSSHClient self = this;
			try
			{
				{
					// Field order: the local channel used for lookup at offset 1, the server's own
					// channel number at 5, the initial window at 9, and the maximum packet size at
					// 13.
					SrvChannel = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 1, Size));
					ClsChannel = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 5, Size));
					WindowSize = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 9, Size));
					MaxPacketSize = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 13, Size));
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
				{
					DoError(6);
					CloseByError("Invalid packet");
					return;
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelOpenConfirmation", SBStrUtils.__Global.IntToStr((long)SrvChannel) + ", " + SBStrUtils.__Global.IntToStr((long)ClsChannel) + ", " + SBStrUtils.__Global.IntToStr((long)WindowSize) + ", " + SBStrUtils.__Global.IntToStr((long)MaxPacketSize));
			// A zero initial window would leave nothing to send, so it is replaced with 131072.
			if (WindowSize == 0)
			{
				WindowSize = 131072;
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelOpenConfirmation", "Zero window size is provided. Adjusting it to 131072.");
			}
			// A confirmation for an unknown local channel is silently ignored, unlike the other
			// channel handlers, which close the connection.
			Connection = self.SSH1GetTunnelConnectionByLocalChannel(SrvChannel);
			if (Connection == null)
				return;
			Connection.RemoteChannel = (uint)(ClsChannel);
			Connection.WindowSize = WindowSize;
			Connection.MaxPacketSize = (int)MaxPacketSize;
			// An X11 tunnel first sends its X11 forwarding request and enters state 11.
			// SSH2ParseServerChannelSuccess and SSH2ParseServerChannelFailure then continue from
			// that state.
			x11Tunnel = Connection.Tunnel as TElX11ForwardSSHTunnel;
			if (x11Tunnel != null)
			{
				Connection.InternalState = 11;
				self.SSH2SendChannelRequestX11(Connection.RemoteChannel, x11Tunnel.AuthenticationProtocol, x11Tunnel.ScreenNumber, x11Tunnel.Cookie);
			}
			else
			{
				// A local port-forward tunnel needs no further request and is opened at once; the
				// other types go through their SSH2Establish* method.
				if (Connection.Tunnel is TElShellSSHTunnel)
				{
					self.SSH2EstablishShell(Connection);
				}
				else if (Connection.Tunnel is TElCommandSSHTunnel)
				{
					self.SSH2EstablishCommand(Connection);
				}
				else if (Connection.Tunnel is TElSubsystemSSHTunnel)
				{
					self.SSH2EstablishSubsystem(Connection);
				}
				else if (Connection.Tunnel is TElLocalPortForwardSSHTunnel)
				{
					Connection.Tunnel.DoOpen(Connection);
				}
				else if (Connection.Tunnel is TElX11ForwardSSHTunnel)
				{
					self.SSH2EstablishX11(Connection);
				}
			}
		}

		/// <summary>
		/// Advances a channel after a successful channel request, choosing the next step from the
		/// connection's InternalState and its tunnel type.
		/// </summary>
		protected internal void SSH2ParseServerChannelSuccess(byte[] Buffer, int Size)
		{
			uint CloseChannel;
			TElSSHClientTunnelConnection Connection;
			int cmd;
			string sCmd;
			TElSSHClient self = this;
			try
			{
				{
					CloseChannel = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 1, Size));
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
				{
					DoError(6);
					CloseByError("Invalid packet");
					return;
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelSuccess", SBStrUtils.__Global.IntToStr((long)CloseChannel));
			Connection = self.SSH1GetTunnelConnectionByLocalChannel(CloseChannel);
			if (Connection == null)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			// In state 2, shell, command and X11 tunnels first send their environment and then
			// their main request. Subsystem tunnels send no environment. The next tunnel's setup
			// starts without waiting for the answer.
			if (Connection.InternalState == 2)
			{
				if ((Connection.Tunnel is TElShellSSHTunnel))
				{
					self.SSH2SendEnvironment(Connection.RemoteChannel, (Connection.Tunnel as TElShellSSHTunnel).Environment);
					Connection.InternalState = 6;
					self.SSH2SendChannelRequestShell(Connection.RemoteChannel);
				}
				else if ((Connection.Tunnel is TElCommandSSHTunnel))
				{
					self.SSH2SendEnvironment(Connection.RemoteChannel, (Connection.Tunnel as TElCommandSSHTunnel).Environment);
					Connection.InternalState = 8;
					// ActiveCommand indexes into Commands. An index at or beyond Count sends an
					// exec request with an empty command and does not raise DoSendCommandRequest.
					cmd = (Connection.Tunnel as TElCommandSSHTunnel).ActiveCommand;
					if (cmd < (Connection.Tunnel as TElCommandSSHTunnel).Commands.Count)
					{
						sCmd = (Connection.Tunnel as TElCommandSSHTunnel).Commands[cmd];
						self.DoSendCommandRequest((Connection.Tunnel as TElCommandSSHTunnel), sCmd, cmd);
						self.SSH2SendChannelRequestExec(Connection.RemoteChannel, sCmd);
					}
					else
						self.SSH2SendChannelRequestExec(Connection.RemoteChannel, "");
					// With FIsPMPServer the command tunnel is opened right after the exec request,
					// without waiting for the state-8 success.
					if (FIsPMPServer)
					{
						Connection.Tunnel.DoOpen(Connection);
					}
				}
				else if ((Connection.Tunnel is TElSubsystemSSHTunnel))
				{
					Connection.InternalState = 9;
					self.SSH2SendChannelRequestSubsystem(Connection.RemoteChannel, SBUtils.__Global.BytesOfString((Connection.Tunnel as TElSubsystemSSHTunnel).Subsystem));
				}
				else if ((Connection.Tunnel is TElX11ForwardSSHTunnel))
				{
					self.SSH2SendEnvironment(Connection.RemoteChannel, (Connection.Tunnel as TElX11ForwardSSHTunnel).Environment);
					Connection.InternalState = 10;
					self.SSH2SendChannelRequestX11(Connection.RemoteChannel, (Connection.Tunnel as TElX11ForwardSSHTunnel).AuthenticationProtocol, (Connection.Tunnel as TElX11ForwardSSHTunnel).ScreenNumber, (Connection.Tunnel as TElX11ForwardSSHTunnel).Cookie);
				}
				self.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else if (Connection.InternalState == 6)
			{
				// States 6, 8, 9 and 10 mean the main request succeeded. The tunnel is opened for
				// data, and setup moves to the next tunnel.
				Connection.Tunnel.DoOpen(Connection);
				self.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else if (Connection.InternalState == 8)
			{
				Connection.Tunnel.DoOpen(Connection);
				self.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else if (Connection.InternalState == 9)
			{
				Connection.Tunnel.DoOpen(Connection);
				self.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else if (Connection.InternalState == 10)
			{
				Connection.Tunnel.DoOpen(Connection);
				self.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else if (Connection.InternalState == 11)
			{
				// State 11 means the X11 request sent at channel confirmation succeeded. The
				// tunnel's normal SSH2Establish* setup now runs.
				if ((Connection.Tunnel is TElShellSSHTunnel))
				{
					self.SSH2EstablishShell(Connection);
				}
				else if ((Connection.Tunnel is TElCommandSSHTunnel))
				{
					self.SSH2EstablishCommand(Connection);
				}
				else if ((Connection.Tunnel is TElSubsystemSSHTunnel))
				{
					self.SSH2EstablishSubsystem(Connection);
				}
				else if ((Connection.Tunnel is TElX11ForwardSSHTunnel))
				{
					self.SSH2EstablishX11(Connection);
				}
			}
		}

		/// <summary>
		/// Handles a failed channel request. It moves past an optional step, reports a tunnel error
		/// or closes the tunnel, depending on the connection's InternalState.
		/// </summary>
		protected internal void SSH2ParseServerChannelFailure(byte[] Buffer, int Size)
		{
			TElSSHClientTunnelConnection Connection;
			uint CloseChannel;
			int cmd, i;
			string sCmd;
			TElSSHClient self = this;
			// The whole body is inside the try, so an exception from any call below, and not only
			// from the reader, leads to the same error report and close. This method has no early
			// return on that path.
			try
			{
				{
					CloseChannel = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 1, Size));
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelFailure", SBStrUtils.__Global.IntToStr((long)CloseChannel));
					Connection = self.SSH1GetTunnelConnectionByLocalChannel(CloseChannel);
					if (Connection == null)
					{
						DoError(6);
						CloseByError("Invalid packet");
						return;
					}
					// In state 2 a failure does not stop the tunnel. The main request is sent as
					// on success, except that no environment is sent.
					if (Connection.InternalState == 2)
					{
						if ((Connection.Tunnel is TElShellSSHTunnel))
						{
							Connection.InternalState = 6;
							self.SSH2SendChannelRequestShell(Connection.RemoteChannel);
						}
						else if ((Connection.Tunnel is TElCommandSSHTunnel))
						{
							Connection.InternalState = 8;
							cmd = (Connection.Tunnel as TElCommandSSHTunnel).ActiveCommand;
							if (cmd < (Connection.Tunnel as TElCommandSSHTunnel).Commands.Count)
							{
								sCmd = (Connection.Tunnel as TElCommandSSHTunnel).Commands[cmd];
								self.DoSendCommandRequest((Connection.Tunnel as TElCommandSSHTunnel), sCmd, cmd);
								self.SSH2SendChannelRequestExec(Connection.RemoteChannel, sCmd);
							}
							else
								self.SSH2SendChannelRequestExec(Connection.RemoteChannel, "");
							if (FIsPMPServer)
							{
								Connection.Tunnel.DoOpen(Connection);
							}
						}
						else if ((Connection.Tunnel is TElSubsystemSSHTunnel))
						{
							Connection.InternalState = 9;
							self.SSH2SendChannelRequestSubsystem(Connection.RemoteChannel, SBUtils.__Global.BytesOfString((Connection.Tunnel as TElSubsystemSSHTunnel).Subsystem));
						}
						else if ((Connection.Tunnel is TElX11ForwardSSHTunnel))
						{
							Connection.InternalState = 10;
							self.SSH2SendChannelRequestX11(Connection.RemoteChannel, (Connection.Tunnel as TElX11ForwardSSHTunnel).AuthenticationProtocol, (Connection.Tunnel as TElX11ForwardSSHTunnel).ScreenNumber, (Connection.Tunnel as TElX11ForwardSSHTunnel).Cookie);
						}
						self.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
					}
					else if ((Connection.InternalState == 9) || (Connection.InternalState == 10))
					{
						// A failed subsystem or X11 request reports error 705 to the tunnel but
						// leaves the channel open.
						DoTunnelError(Connection.Tunnel, 705, Connection.Data);
					}
					else if ((Connection.InternalState == 8) || (Connection.InternalState == 6))
					{
						// A failed shell or exec request closes the tunnel first and then reports
						// error 705.
						self.SSH2CloseTunnel(Connection, false);
						DoTunnelError(Connection.Tunnel, 705, Connection.Data);
					}
					else if (Connection.InternalState == 11)
					{
						// A failed X11 request is reported on the X11 forwarding tunnel whose
						// Target is this connection's tunnel. Only the first match is reported,
						// and the channel then carries on with its normal setup.
						for (i = 0; i <= FTunnelList.Count - 1; i++)
						{
							if ((FTunnelList[i] is TElX11ForwardSSHTunnel) && (Object.ReferenceEquals((FTunnelList[i] as TElX11ForwardSSHTunnel).Target, Connection.Tunnel)))
							{
								DoTunnelError(FTunnelList[i], 705, null);
								break;
							}
						}
						if ((Connection.Tunnel is TElShellSSHTunnel))
						{
							self.SSH2EstablishShell(Connection);
						}
						else if ((Connection.Tunnel is TElCommandSSHTunnel))
						{
							self.SSH2EstablishCommand(Connection);
						}
						else if ((Connection.Tunnel is TElSubsystemSSHTunnel))
						{
							self.SSH2EstablishSubsystem(Connection);
						}
						else if ((Connection.Tunnel is TElX11ForwardSSHTunnel))
						{
							self.SSH2EstablishX11(Connection);
						}
					}
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
				{
					DoError(6);
					CloseByError("Invalid packet");
				}
			}
		}

		/// <summary>
		/// Delivers channel data to the matching connection and keeps the local receive window
		/// topped up.
		/// </summary>
		protected internal void SSH2ParseServerChannelData(byte[] Buffer, int Size)
		{
			uint CloseChannel;
			TElSSHClientTunnelConnection Connection;
			uint DLen;
			byte[] data = null;
			TElSSHClient self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelData", "");
			try
			{
				{
					CloseChannel = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 1, Size));
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
				{
					DoError(6);
					CloseByError("Invalid packet");
					return;
				}
			}
			Connection = self.SSH1GetTunnelConnectionByLocalChannel(CloseChannel);
			if (Connection == null)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			DLen = (uint)(SBSSHUtils.__Global.ReadLength(Buffer, 5, Size));
			// The payload begins at offset 9, after the type byte, the channel and the length. For
			// Size = 20, a length of 11 is accepted and 12 is rejected.
			if ((Size < 9) || (DLen > (uint)(Size - 9)))
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			// The window shrinks by each payload. With LocalWindowSize 1000, a 600-byte payload
			// and FMinWindowSize 500, the result of 400 is below the minimum, so
			// FDefaultWindowSize is added back and announced to the server.
			Connection.LocalWindowSize = Connection.LocalWindowSize - (int)DLen;
			if (Connection.LocalWindowSize < FMinWindowSize)
			{
				Connection.LocalWindowSize = Connection.LocalWindowSize + FDefaultWindowSize;
				self.SSH2SendChannelWindowAdjust(Connection.RemoteChannel, (uint)FDefaultWindowSize);
			}
			if (Connection != null)
			{
				// The payload is copied into its own array, and that array is released after
				// DoData returns or throws.
				SBUtils.__Global.SetLength(ref data, (int)DLen);
				SBUtils.__Global.SBMove(Buffer, 9, data, 0, (int)DLen);
				try
				{
					{
						Connection.DoData(data);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref data);
				}
			}
		}
	}
}
