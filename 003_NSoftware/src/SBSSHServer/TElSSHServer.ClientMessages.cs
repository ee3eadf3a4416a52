/*
 * Handles SSH2 messages a client sends to the server and moves the connection through its stages:
 * key activation, service request, user authentication and channel traffic. Each parser gets the
 * raw payload with the message byte at offset 0 and reads its fields from offset 1 using the SSH
 * encoding, where each string is a 32-bit length followed by that many bytes. A read error is
 * passed to DefaultExceptionHandler, and if the error is not rethrown the connection is closed
 * with a protocol error. Authentication methods share fields such as FUserName,
 * FSSH2LastUserauthMethod and FKeyboardRequests, so an info response is matched against the
 * prompts stored by the request that came before it.
 */
using System;

using SBSSHCommon;
using SBConstants;

namespace SBSSHServer
{
	public partial class TElSSHServer : TElSSHClass
	{
		/// <summary>
		/// Runs when the client's new-keys message arrives. It replies with its own new-keys,
		/// switches to the new keys, and only then clears the negotiation flag and marks the
		/// connection established.
		/// </summary>
		protected internal void SSH2ParseClientNewkeys(byte[] Buffer, int Size)
		{
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientNewkeys", Buffer, 0, Size);
				Self.DoDebug("Executing SSH2ParseClientNewKeys", 2);
			}
			Self.SSH2SendNewKeys();
			Self.SSH2ActualizeKeys();
			FNegotiationInProgress = false;
			if (FSSH2State == SBSSHCommon.TSBSSHState.ssEstablished)
			{
				Self.DoCiphersNegotiated();
				{
					int i = 0;
					int stop = FChannels.Count - 1;
					if (i <= stop)
					{
						do {
							// Only channels with the cached-data flag are touched. The flag is
							// cleared before the two empty sends, which run the channel's send
							// path for each kind of data without adding any payload.
							if (((TElSSHServerTunnelConnection) FChannels[i]).FAppDataCachedDuringKeyRenegotiation)
							{
								TElSSHServerTunnelConnection conn;
								conn = (TElSSHServerTunnelConnection) FChannels[i];
								conn.FAppDataCachedDuringKeyRenegotiation = false;
								conn.SendExtendedData(SBUtils.__Global.EmptyArray());
								conn.SendData(SBUtils.__Global.EmptyArray());
							}
						} while (i++ != stop);
					}
				}
			}
			FSSH2State = SBSSHCommon.TSBSSHState.ssEstablished;
			if (FObfuscatePackets)
			{
				Self.FinalizeObfuscation();
			}
			// FExtensionsSent makes the extension message go out at most once per connection. It
			// is sent after the new keys are in force.
			if ((FClientSupportsExtensions) && (!FExtensionsSent))
			{
				Self.SSH2SendExtensions();
				FExtensionsSent = true;
			}
		}
		
		/// <summary>
		/// Accepts a service request only for the user-authentication service, and only while
		/// FActiveService is still below spsAuth. Any other name, or a repeated request,
		/// disconnects with "service not available".
		/// </summary>
		protected internal void SSH2ParseClientServiceRequest(byte[] Buffer, int Size)
		{
			byte[] str = null;
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2ParseClientServiceRequest", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientServiceRequest", Buffer, 0, Size);
			}
			try
			{
				try
				{
					str = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
				}
				catch (System.Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
						throw ;
					Self.DoError(6);
					Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
					return;
				}
				// CompareContent checks the bytes exactly. For example, a request for the
				// connection service before authentication falls through to the else branch.
				if (SBUtils.__Global.CompareContent(str, SBSSHConstants.__Global.SSH_CONST_BUF_SSH_USERAUTH) && (FActiveService < TSSHServerProtService.spsAuth))
				{
					FActiveService = TSSHServerProtService.spsAuth;
					Self.SSH2SendClientServiceAccept((byte[]) SBSSHConstants.__Global.SSH_CONST_BUF_SSH_USERAUTH);
				}
				else
				{
					Self.DoError(107);
					Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_SERVICE_NOT_AVAILABLE, "Bad service id");
				}
			}
			finally
			{
				// The finally block releases the service name on every exit path, including the
				// early return after a parse error.
				SBUtils.__Global.ReleaseArray(ref str);
			}
		}
		
		/// <summary>
		/// Parses a user-authentication request and sends the matching reply. The method code taken
		/// from the auth-type string selects a branch. Each branch reads its own extra fields
		/// starting at index. On success, every branch follows the same sequence: it reports
		/// success, sends the success message, opens the connection and resets the two
		/// key-exchange-init flags.
		/// </summary>
		protected internal void SSH2ParseClientUserauthRequest(byte[] Buffer, int Size)
		{
			byte[] str = null;
			byte[] Signature = null;
			byte[] Service = default(byte[]);
			byte[] AuthType = default(byte[]);
			string PromptName = null;
			string PromptInstruction = null;
			int index;
			bool Flag;
			string OldPassword = null;
			byte[] result = null;
			byte[] CandPassword = null;
			byte[] HostName = null;
			byte[] UserName = null;
			byte[] EncodedName = null;
			byte[] EncodedInstruction = null;
			SBStringList.TElStringList SubMethods = null;
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2ParseClientUserauthRequest", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientUserauthRequest", Buffer, 0, Size);
			}
			try
			{
				// Offset 1 skips the message byte. Each string advances index by 4 plus its
				// length. For example, a 5-byte user name moves index from 1 to 10, where the
				// service name begins.
				index = 1;
				try
				{
					str = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
					index += 4 + ((str != null) ? str.Length : 0);
					Service = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
					index += 4 + ((Service != null) ? Service.Length : 0);
					AuthType = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
					index += 4 + ((AuthType != null) ? AuthType.Length : 0);
				}
				catch (System.Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
						throw ;
					Self.DoError(6);
					Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
					return;
				}
				// The user name and method are stored in fields before any check. This lets later
				// info responses and DoFurtherAuthNeeded rely on them even when this request
				// fails.
				FUserName = Self.DecodeString(str);
				FSSH2LastUserauthMethod = __Global.LookupAuthMethod(AuthType);
				// A service name other than the connection constant is answered with a plain
				// failure listing the supported methods. The connection is not closed.
				if (!SBUtils.__Global.CompareContent(Service, SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION))
				{
					Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					return;
				}
				if (!Self.DoAuthAttempt(FUserName, FSSH2LastUserauthMethod))
				{
					Self.DoAuthFailed(FSSH2LastUserauthMethod);
					// A banner is sent only when the method code is 0, the banner stage is still
					// before authentication, and a banner handler is assigned. The failure is sent
					// after the banner.
					if ((FSSH2LastUserauthMethod == 0) && (FBannerSendStage == TSBSSHBannerSendStage.bssBeforeAuth) && (FOnAuthBanner != null))
					{
						Self.SSH2SendUserauthBanner();
					}
					Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					return;
				}
				// This branch reads a boolean, an algorithm name and a key blob. It then asks
				// DoAuthPublicKey whether that key is acceptable for the user.
				if (FSSH2LastUserauthMethod == 2)
				{
					try
					{
						Flag = SBSSHUtils.__Global.ReadBoolean(Buffer, index, Size);
						index++;
						FSSH2UserauthAlgName = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						index += 4 + ((FSSH2UserauthAlgName != null) ? FSSH2UserauthAlgName.Length : 0);
						FSSH2UserauthKeyBlob = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						index += 4 + ((FSSH2UserauthKeyBlob != null) ? FSSH2UserauthKeyBlob.Length : 0);
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							throw ;
						Self.DoError(6);
						Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
						return;
					}
					// When the flag is false the client is only asking whether the key would be
					// accepted, so a key-OK reply is sent and no signature is read. When the flag
					// is true, a signature follows and must be verified.
					if (!Self.DoAuthPublicKey(FUserName, FSSH2UserauthKeyBlob))
						Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					else if (!Flag)
						Self.SSH2SendUserauthPkOk();
					else
					{
						try
						{
							Signature = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						}
						catch (System.Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
								throw ;
							Self.DoError(6);
							Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
							return;
						}
						// Two empty byte arrays are passed in the client user and host positions,
						// with the final argument true. The host-based branch passes the packet's
						// user and host names, with false.
						if (!Self.SSH2ValidateUserauthSignature(str, Service, FSSH2UserauthAlgName, FSSH2UserauthKeyBlob, Signature, SBUtils.__Global.BytesOfString(""), SBUtils.__Global.BytesOfString(""), true))
							Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
						else if (!Self.DoFurtherAuthNeeded(FUserName))
						{
							// Success steps run only when DoFurtherAuthNeeded returns false.
							// Otherwise the failure reply is sent with its second argument true,
							// which tells the client this step succeeded but more methods are
							// required.
							Self.DoAuthSucceeded(FSSH2LastUserauthMethod);
							Self.SSH2SendUserauthSuccess();
							this.DoOpenConnection();
							FKexInitSent = false;
							FAfterSendKexInit = false;
						}
						else
							Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), true);
					}
				}
				else if (FSSH2LastUserauthMethod == 8)
				{
					try
					{
						FSSH2UserauthAlgName = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						index += 4 + ((FSSH2UserauthAlgName != null) ? FSSH2UserauthAlgName.Length : 0);
						FSSH2UserauthKeyBlob = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						index += 4 + ((FSSH2UserauthKeyBlob != null) ? FSSH2UserauthKeyBlob.Length : 0);
						HostName = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						index += 4 + ((HostName != null) ? HostName.Length : 0);
						UserName = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						index += 4 + ((UserName != null) ? UserName.Length : 0);
						Signature = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							throw ;
						Self.DoError(6);
						Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
						return;
					}
					// The client user name goes through DecodeString, while the host name is
					// converted with DefEncodingToStr. The raw byte arrays, not these strings, are
					// what the signature check uses.
					FClientUserName = Self.DecodeString(UserName);
					FClientHostName = SBStrUtils.__Global.DefEncodingToStr(HostName);
					if (!Self.DoAuthHostbased(FUserName, FClientUserName, FClientHostName, FSSH2UserauthKeyBlob))
						Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					else if (!Self.SSH2ValidateUserauthSignature(str, Service, FSSH2UserauthAlgName, FSSH2UserauthKeyBlob, Signature, UserName, HostName, false))
						Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					else if (!Self.DoFurtherAuthNeeded(FUserName))
					{
						Self.DoAuthSucceeded(FSSH2LastUserauthMethod);
						Self.SSH2SendUserauthSuccess();
						this.DoOpenConnection();
						FKexInitSent = false;
						FAfterSendKexInit = false;
					}
					else
						Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), true);
				}
				else if (FSSH2LastUserauthMethod == 4)
				{
					try
					{
						Flag = SBSSHUtils.__Global.ReadBoolean(Buffer, index, Size);
						index++;
						result = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						index += 4 + ((result != null) ? result.Length : 0);
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							throw ;
						Self.DoError(6);
						Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
						return;
					}
					FPassword = Self.DecodeString(result);
					if (!Flag)
					{
						// Flag is passed by reference. If the handler accepts the password but
						// sets Flag, a password-change request is sent instead of success.
						if (Self.DoAuthPassword(FUserName, FPassword, ref Flag))
						{
							if (Flag)
							{
								Self.SSH2SendUserauthChangePwdReq();
							}
							else if (!Self.DoFurtherAuthNeeded(FUserName))
							{
								Self.DoAuthSucceeded(FSSH2LastUserauthMethod);
								Self.SSH2SendUserauthSuccess();
								this.DoOpenConnection();
								FKexInitSent = false;
								FAfterSendKexInit = false;
							}
							else
								Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), true);
						}
						else
							Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					}
					else
					{
						try
						{
							// The first password read is kept as OldPassword, and the second
							// string becomes FPassword. Both are then passed to
							// DoAuthPasswordChange.
							OldPassword = FPassword;
							result = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						}
						catch (System.Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
								throw ;
							Self.DoError(6);
							Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
							return;
						}
						FPassword = Self.DecodeString(result);
						if (Self.DoAuthPasswordChange(FUserName, OldPassword, FPassword))
						{
							if (!Self.DoFurtherAuthNeeded(FUserName))
							{
								Self.DoAuthSucceeded(FSSH2LastUserauthMethod);
								Self.SSH2SendUserauthSuccess();
								this.DoOpenConnection();
								FKexInitSent = false;
								FAfterSendKexInit = false;
							}
							else
								Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), true);
						}
						else
							Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					}
				}
				else if (FSSH2LastUserauthMethod == 16)
				{
					if (FOnAuthKeyboard == null)
						Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					else
					{
						try
						{
							// Two strings are read. Only the second one is used further: it is
							// split into the list of submethods.
							CandPassword = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
							index += 4 + ((CandPassword != null) ? CandPassword.Length : 0);
							result = SBSSHUtils.__Global.ReadBuffer(Buffer, index, Size);
						}
						catch (System.Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
								throw ;
							Self.DoError(6);
							Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
							return;
						}
						{
							// The tokenizer splits on commas, trims spaces and drops empty tokens.
							// For example, "a, ,b" yields ["a","b"], and an empty string yields an
							// empty list.
							object TempObj = new SBStringList.TElStringTokenizer();
							try
							{
								((SBStringList.TElStringTokenizer) TempObj).Delimiters = ",";
								((SBStringList.TElStringTokenizer) TempObj).ReturnEmptyTokens = false;
								((SBStringList.TElStringTokenizer) TempObj).TrimSpaces = true;
								((SBStringList.TElStringTokenizer) TempObj).SourceString = SBUtils.__Global.StringOfBytes(result);
								SubMethods = ((SBStringList.TElStringTokenizer) TempObj).GetAll();
							}
							finally
							{
								object TempObj2;
								TempObj2 = TempObj;
								SBUtils.__Global.FreeAndNil(ref TempObj2);
								TempObj = (SBStringList.TElStringTokenizer) TempObj2;
							}
						}
						SBUtils.TElBits Echoes = new SBUtils.TElBits();
						// Prompts left from a previous round are cleared so the handler fills
						// FKeyboardRequests from scratch. The info response parser later reads
						// this same list.
						FKeyboardRequests.Clear();
						try
						{
							if (FOnAuthKeyboard == null)
								Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
							else
							{
								FOnAuthKeyboard(this, FUserName, SubMethods, ref PromptName, ref PromptInstruction, FKeyboardRequests, Echoes);
								// The echo bits are resized to match the number of prompts, and
								// any new positions are set to false. For example, if the handler
								// sets 1 bit and adds 3 prompts, bits 1 and 2 become false and bit
								// 0 keeps its value.
								index = Echoes.Size;
								Echoes.Size = FKeyboardRequests.Count;
								for (; index < Echoes.Size; index++)
								{
									Echoes[index] = false;
								}
								// A handler that supplies no prompts causes a failure reply rather
								// than an empty info request.
								if (FKeyboardRequests.Count == 0)
									Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
								else
								{
									EncodedName = Self.EncodeString(PromptName);
									EncodedInstruction = Self.EncodeString(PromptInstruction);
									Self.SSH2SendUserauthInfoRequest(EncodedName, EncodedInstruction, SBUtils.__Global.EmptyArray(), FKeyboardRequests, Echoes);
								}
							}
						}
						finally
						{
							// The submethod list and echo bits are freed here on every path, after
							// SSH2SendUserauthInfoRequest has already serialized them.
							object TempObj3;
							TempObj3 = SubMethods;
							SBUtils.__Global.FreeAndNil(ref TempObj3);
							SubMethods = (SBStringList.TElStringList) TempObj3;
							TempObj3 = Echoes;
							SBUtils.__Global.FreeAndNil(ref TempObj3);
							Echoes = (SBUtils.TElBits) TempObj3;
						}
					}
				}
				else
					Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
			}
			finally
			{
				// All byte buffers and the old password are released in one place, so the early
				// returns inside the branches still clean up.
				SBUtils.__Global.ReleaseArray(ref str);
				SBUtils.__Global.ReleaseArray(ref Signature);
				SBUtils.__Global.ReleaseArray(ref Service);
				SBUtils.__Global.ReleaseArray(ref AuthType);
				SBUtils.__Global.ReleaseString(ref OldPassword);
				SBUtils.__Global.ReleaseArray(ref result);
				SBUtils.__Global.ReleaseArray(ref CandPassword);
				SBUtils.__Global.ReleaseArray(ref HostName);
				SBUtils.__Global.ReleaseArray(ref UserName);
				SBUtils.__Global.ReleaseArray(ref EncodedName);
				SBUtils.__Global.ReleaseArray(ref EncodedInstruction);
			}
		}
		
		/// <summary>
		/// Builds and sends a prompt message. The payload has the name, the instruction, the
		/// language tag and the prompt count, then one prompt string plus one echo boolean per
		/// request. Echoes must have an entry for every prompt index.
		/// </summary>
		protected internal void SSH2SendUserauthInfoRequest(byte[] Name, byte[] Instruction, byte[] LangTag, SBStringList.TElStringList newrequests, SBUtils.TElBits Echoes)
		{
			int index;
			byte[][] _recArray = null;
			byte[] tmpstr = default(byte[]);
			byte[] TempProxy = default(byte[]);
			byte[] PromptProxyProxy = default(byte[]);
			byte[] EchoProxyProxy = default(byte[]);
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2SendUserauthInfoRequest", 2);
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendUserauthInfoRequest", "");
			}
			// A null or empty prompt list is answered with a failure reply instead of a prompt
			// message.
			if ((newrequests != null) ? newrequests.Count < 1 : true)
			{
				Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
				return;
			}
			// The message byte goes at offset 5 of FOutBuffer, and the body is copied from offset
			// 6.
			FOutBuffer[5] = (byte)SBSSHConstants.__Global.SSH_MSG_USERAUTH_INFO_REQUEST;
			// Four fixed parts plus one part per prompt are needed. For example, 2 prompts give 6
			// parts, filling slots 0 to 5.
			SBUtils.__Global.SetLength(ref _recArray, (int) (4 + (uint)newrequests.Count));
			_recArray[0] = SBSSHUtils.__Global.WriteString(Name, false);
			_recArray[1] = SBSSHUtils.__Global.WriteString(Instruction, false);
			_recArray[2] = SBSSHUtils.__Global.WriteString(LangTag, false);
			_recArray[3] = SBUtils.__Global.GetBytes32((uint) newrequests.Count);
			{
				int i = 0;
				int stop = newrequests.Count - 1;
				if (i <= stop)
				{
					do {
						// Each prompt is encoded, written as a length-prefixed string and joined
						// with its echo byte. The intermediate arrays are released right away, and
						// only the joined part is kept.
						TempProxy = Self.EncodeString(newrequests[i]);
						PromptProxyProxy = SBSSHUtils.__Global.WriteString(TempProxy, false);
						EchoProxyProxy = SBSSHUtils.__Global.WriteBoolean(Echoes[i]);
						tmpstr = SBUtils.__Global.SBConcatArrays(PromptProxyProxy, EchoProxyProxy);
						SBUtils.__Global.ReleaseArray(ref PromptProxyProxy);
						SBUtils.__Global.ReleaseArray(ref EchoProxyProxy);
						SBUtils.__Global.ReleaseArray(ref TempProxy);
						_recArray[4 + i] = tmpstr;
					} while (i++ != stop);
				}
			}
			// All parts are joined into one array. The individual parts are then released, since
			// only the joined copy is sent.
			tmpstr = SBUtils.__Global.SBConcatMultipleArrays(_recArray);
			if (_recArray != null)
			{
				{
					int stop = _recArray.Length - 1;
					index = 0;
					if (index <= stop)
					{
						do {
							SBUtils.__Global.ReleaseArray(ref _recArray[index]);
						} while (index++ != stop);
					}
				}
			}
			index = (tmpstr != null) ? tmpstr.Length : 0;
			SBUtils.__Global.SBMove(tmpstr, 0, FOutBuffer, 6, index);
			// The length passed on counts the message byte plus the body, matching the copy to
			// offset 6.
			Self.SSH2SendOnTransportLayer(1 + index);
		}
		
		/// <summary>
		/// Handles the client's answers to keyboard prompts. It reads a response count and that
		/// many strings, then passes the previous prompts and the answers to
		/// DoAuthKeyboardResponse. Depending on the result, it finishes authentication, sends
		/// another round of prompts, or fails.
		/// </summary>
		protected internal void SSH2ParseClientUserauthInfoResponse(byte[] Buffer, int Size)
		{
			string Instr = null;
			string LangTag = null;
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2ParseClientUserauthInfoResponse", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientUserauthInfoResponse", Buffer, 0, Size);
			}
			SBStringList.TElStringList NewResponses = new SBStringList.TElStringList();
			try
			{
				SBStringList.TElStringList Questions = new SBStringList.TElStringList();
				try
				{
					SBUtils.TElBits Echoes;
					int NumResponses;
					int off;
					int ri, cnt;
					// The count is read at offset 1, and the answers start at offset 5, directly
					// after it. With a count of 0 the loop does not run and the answer list stays
					// empty.
					NumResponses = (int) SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
					off = 5;
					try
					{
						{
							cnt = NumResponses;
							ri = 1;
							if (ri <= cnt)
							{
								do {
									NewResponses.Add(SBSSHUtils.__Global.ReadString(Buffer, off, Size));
									// The offset advances by 4 plus the length of the string just
									// added, so each answer is read right after the previous one.
									off += 4 + (NewResponses[NewResponses.Count - 1] != null ? NewResponses[NewResponses.Count - 1].Length : 0);
								} while (ri++ != cnt);
							}
						}
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							throw ;
						Self.DoError(6);
						Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
						return;
					}
					// The prompts are copied into Questions before FKeyboardRequests is cleared.
					// This way the handler sees the prompts that were asked and can put new
					// prompts into the shared list.
					Questions.Assign(FKeyboardRequests);
					Echoes = new SBUtils.TElBits();
					try
					{
						FKeyboardRequests.Clear();
						if (Self.DoAuthKeyboardResponse(Questions, NewResponses, ref Instr, ref LangTag, FKeyboardRequests, Echoes))
						{
							if (!Self.DoFurtherAuthNeeded(FUserName))
							{
								Self.DoAuthSucceeded(FSSH2LastUserauthMethod);
								Self.SSH2SendUserauthSuccess();
								this.DoOpenConnection();
								FKexInitSent = false;
								FAfterSendKexInit = false;
							}
							else
								Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), true);
						}
						else if (FKeyboardRequests.Count > 0)
						{
							off = Echoes.Size;
							Echoes.Size = FKeyboardRequests.Count;
							for (; off < Echoes.Size; off++)
							{
								Echoes[off] = false;
							}
							Self.SSH2SendUserauthInfoRequest(SBStrUtils.__Global.StrToUTF8(Instr), SBStrUtils.__Global.StrToUTF8(LangTag), SBUtils.__Global.EmptyArray(), FKeyboardRequests, Echoes);
						}
						else
							Self.SSH2SendUserauthFailure(Self.SSH2FormatSupportedAuthTypes(), false);
					}
					finally
					{
						// Echoes, Questions and NewResponses are freed in nested finally blocks in
						// the reverse order of creation, so each is freed even if a later step
						// throws.
						object TempObj;
						TempObj = Echoes;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Echoes = (SBUtils.TElBits) TempObj;
					}
				}
				finally
				{
					object TempObj2;
					TempObj2 = Questions;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					Questions = (SBStringList.TElStringList) TempObj2;
				}
			}
			finally
			{
				object TempObj3;
				TempObj3 = NewResponses;
				SBUtils.__Global.FreeAndNil(ref TempObj3);
				NewResponses = (SBStringList.TElStringList) TempObj3;
				SBUtils.__Global.ReleaseString(ref Instr);
				SBUtils.__Global.ReleaseString(ref LangTag);
			}
		}
		
		/// <summary>
		/// Completes a channel the server opened. It reads four 32-bit values at offsets 1, 5, 9
		/// and 13: the local channel number, the peer's channel number, the window size and the
		/// maximum packet size.
		/// </summary>
		protected internal void SSH2ParseClientChannelOpenConfirmation(byte[] Buffer, int Size)
		{
			uint Chan, PeerChan, WinSize, PktSize;
			TElSSHServerTunnelConnection Tunnel;
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2ParseClientChannelOpenConfirmation", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelOpenConfirmation", Buffer, 0, Size);
			}
			try
			{
				Chan = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
				PeerChan = SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
				WinSize = SBSSHUtils.__Global.ReadLength(Buffer, 9, Size);
				PktSize = SBSSHUtils.__Global.ReadLength(Buffer, 13, Size);
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
					throw ;
				Self.DoError(6);
				Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
				return;
			}
			Tunnel = Self.SSH2GetTunnelConnectionByLocalChannel(Chan);
			// Only a known tunnel whose RemoteChannel still holds uint.MaxValue is accepted. An
			// unknown channel, or a second confirmation for the same channel, closes the
			// connection with a protocol error.
			if ((Tunnel == null) || (Tunnel.RemoteChannel != uint.MaxValue))
			{
				Self.DoError(6);
				Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
			}
			else
			{
				Tunnel.RemoteChannel = PeerChan;
				Tunnel.WindowSize = WinSize;
				Tunnel.MaxPacketSize = (int) PktSize;
				// After the peer values are stored, the matching open event fires: server
				// forwarding is checked first, then X11 forwarding. A tunnel with neither flag
				// raises no event.
				if (Tunnel.FServerPF)
				{
					if (FOnOpenServerForwarding != null)
					{
						FOnOpenServerForwarding(this, Tunnel);
					}
				}
				else if (Tunnel.FX11F)
				{
					if (FOnOpenX11Forwarding != null)
					{
						FOnOpenX11Forwarding(this, Tunnel, Tunnel.FX11Host, Tunnel.FX11Port);
					}
				}
			}
		}
		
		/// <summary>
		/// Checks only that the named local channel exists. A valid reply changes no state, and an
		/// unknown channel closes the connection.
		/// </summary>
		protected internal void SSH2ParseClientChannelSuccess(byte[] Buffer, int Size)
		{
			uint Chan;
			TElSSHServerTunnelConnection Tunnel;
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2ParseClientChannelSuccess", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelSuccess", Buffer, 0, Size);
			}
			try
			{
				Chan = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
					throw ;
				Self.DoError(6);
				Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
				return;
			}
			Tunnel = Self.SSH2GetTunnelConnectionByLocalChannel(Chan);
			if (Tunnel == null)
			{
				Self.DoError(6);
				Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
			}
		}
		
		/// <summary>
		/// The channel number is read only to validate the packet. It is not looked up, so a
		/// failure reply for any channel number is accepted without further action.
		/// </summary>
		protected internal void SSH2ParseClientChannelFailure(byte[] Buffer, int Size)
		{
			TElSSHServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2ParseClientChannelFailure", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelFailure", Buffer, 0, Size);
			}
			try
			{
				SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
					throw ;
				Self.DoError(6);
				Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
			}
		}
		
		/// <summary>
		/// Passes client channel data to its tunnel. The layout is a channel number at offset 1, a
		/// data length at offset 5, and the data from offset 9.
		/// </summary>
		protected internal void SSH2ParseClientChannelData(byte[] Buffer, int Size)
		{
			TElSSHServer Self = this;
			uint Chan, DataSize;
			TElSSHServerTunnelConnection Tunnel;
			byte[] Data = null;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				Self.DoDebug("Executing SSH2ParseClientChannelData", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientChannelData", Buffer, 0, Size);
			}
			try
			{
				Chan = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
				DataSize = SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
					throw ;
				Self.DoError(6);
				Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
				return;
			}
			// The declared length must fit both within Size and within the buffer. For example,
			// with Size 20 up to 11 bytes are allowed, and a length of 12 closes the connection.
			// The 64-bit sum keeps a large length from wrapping.
			if ((Size < 9) || (DataSize > (uint) (Size - 9)) || ((Buffer != null ? Buffer.Length : 0) < 9 + (long) DataSize))
			{
				Self.DoError(6);
				Self.CloseByError(SBSSHConstants.__Global.SSH_CONST_DISCONNECT_PROTOCOL_ERROR, "Invalid packet");
				return;
			}
			Tunnel = Self.SSH2GetTunnelConnectionByLocalChannel(Chan);
			// Data for a channel number with no tunnel is dropped without an error.
			if (Tunnel != null)
			{
				// Unless the tunnel manages its window itself, the data size is subtracted from
				// the local window. Once the window falls below FMinWindowSize, FDefaultWindowSize
				// is added back and a window adjust is sent. For example, with a window of 40 and
				// a minimum of 32, receiving 10 bytes leaves 30, which triggers the refill.
				if (!Tunnel.ExternalDataWindowMgmt)
				{
					Tunnel.LocalWindowSize = Tunnel.LocalWindowSize - (int) DataSize;
					if (Tunnel.LocalWindowSize < FMinWindowSize)
					{
						Tunnel.LocalWindowSize = Tunnel.LocalWindowSize + FDefaultWindowSize;
						Self.SSH2SendChannelWindowAdjust(Tunnel.RemoteChannel, (uint) FDefaultWindowSize);
					}
				}
				// The data is copied into its own array before DoData is called, and that array is
				// released as soon as DoData returns.
				SBUtils.__Global.SetLength(ref Data, (int) DataSize);
				SBUtils.__Global.SBMove(Buffer, 9, Data, 0, (int) DataSize);
				Tunnel.DoData(Data);
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
	}
}
