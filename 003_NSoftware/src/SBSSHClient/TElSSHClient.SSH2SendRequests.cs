/*
 * Builds and sends the client's outgoing SSH-2 messages for user authentication, global-request
 * replies and channel management. Each sender follows the same pattern. It writes the message type
 * into FOutBuffer[5] and builds the payload from length-prefixed strings, 32-bit integers and
 * booleans. It then copies the payload to FOutBuffer from offset 6 and calls
 * SSH2SendOnTransportLayer with the payload length plus one for the type byte. Bytes 0 to 4 of
 * FOutBuffer are never written here. The public-key method does the most work: it picks a hash
 * from the stored key, hashes the session ID with the request body, signs the digest and sends the
 * same body with the signature appended.
 */
using SBSSHCommon;
using SBSSHTerm;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBCryptoProv;
using SBDumper;
using SBSSHKeyStorage;

namespace SBSSHClient
{
	public partial class TElSSHClient : TElSSHClass
	{
		/// <summary>
		/// Sends the signed public-key authentication request for the key at FSSH2LastKeyIndex,
		/// which is treated as one-based: index 1 selects FKeyStorage[0]. The digest covers the
		/// session ID, the message type and the request fields. The payload sent repeats those
		/// request fields and adds the signature that SSH2CalculateSignature makes from the digest.
		/// </summary>
		protected internal void SSH2SendUserauthRequestPublickeySignature()
		{
			// A missing storage or an index outside 1..Count reports error 200 and closes the
			// connection, so nothing is sent. For example, with Count 2, FSSH2LastKeyIndex 1 or 2
			// passes and 0 or 3 is rejected.
			if (FKeyStorage == null || FSSH2LastKeyIndex - 1 >= FKeyStorage.Count || FSSH2LastKeyIndex - 1 < 0)
			{
				DoError(200);
				CloseByError("Internal error");
				return;
			}
			int HashAlgID;
			// The hash ID is chosen by a chain of tests checked in order, and the first matching
			// branch wins. For Algorithm 2 the choice depends on the key's elliptic curve.
			if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 2)
			{
				TElPublicKeyMaterial keyMaterial;
				// X.509-format entries hold their key inside the certificate, so the curve is read
				// from the certificate's key material instead.
				if (FKeyStorage[FSSH2LastKeyIndex - 1].KeyFormat != TSBSSHKeyFormat.kfX509)
				{
					keyMaterial = FKeyStorage[FSSH2LastKeyIndex - 1].KeyMaterial;
				}
				else
				{
					keyMaterial = FKeyStorage[FSSH2LastKeyIndex - 1].Certificate.KeyMaterial;
				}
				int curve = (keyMaterial as TElECKeyMaterial).Curve;
				// Finds the curve's position among the first 14 entries of
				// SSH2EllipticCurvesConversionTable; index stays -1 if the curve is not listed.
				int index = -1;
				for (int i = 0; i <= 13; i++)
				{
					if (curve == SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[i])
					{
						index = i;
						break;
					}
				}
				// Positions 1 and 8 map to one hash ID, and positions 2, 9, 10 and 11 map to
				// another. Every other position goes to the default, including -1 for an unlisted
				// curve. For instance, a curve found at position 9 yields 28934.
				switch (index)
				{
					case 1: case 8:
						HashAlgID = 28933;
						break;
					case 2: case 9: case 10: case 11:
						HashAlgID = 28934;
						break;
					default:
						HashAlgID = 28932;
						break;
				}
			}
			else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 1)
			{
				TElPublicKeyMaterial Key;
				Key = FKeyStorage[FSSH2LastKeyIndex - 1].KeyMaterial;
				// DSA key material supplies its own hash algorithm; any other material under
				// Algorithm 1 gets the fixed ID.
				if ((Key) is TElDSAKeyMaterial)
				{
					HashAlgID = ((TElDSAKeyMaterial)Key).HashAlgorithm;
				}
				else
				{
					HashAlgID = 28929;
				}
			}
			else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 3)
			{
				HashAlgID = 29182;
			}
			else if (FKeyStorage[FSSH2LastKeyIndex - 1].KeyFormat == TSBSSHKeyFormat.kfX509)
			{
				HashAlgID = 28929;
			}
			else if ((FPublicKeyAlgorithm >= 23) && (FPublicKeyAlgorithm <= 36))
			{
				HashAlgID = 28932;
			}
			else if (FPreferredRSAPublicKeyAlg == 40)
			{
				HashAlgID = 28934;
			}
			else if (FPreferredRSAPublicKeyAlg == 39)
			{
				HashAlgID = 28932;
			}
			else
			{
				HashAlgID = 28929;
			}
			byte[] reqs, reqb, part;
			TElHashFunction hash;
			byte[] dig;
			byte[] sig;
			hash = new TElHashFunction(HashAlgID, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
			try
			{
				byte[] sessionID = FSSH2Params.SessionID;
				// A null session ID is hashed as a zero length with no bytes after it. With a
				// 32-byte session ID, the hash first receives the 4-byte value 32 and then the 32
				// ID bytes.
				int sessionIDLength = (sessionID != null) ? sessionID.Length : 0;
				reqs = SBUtils.__Global.GetBytes32((uint)sessionIDLength);
				hash.Update(reqs, 0, 4);
				hash.Update(sessionID, 0, sessionIDLength);
				SBUtils.__Global.ReleaseArray(ref reqs);
				SBUtils.__Global.SetLength(ref reqs, 1);
				// The type byte is hashed between the session ID and the request fields but is
				// kept out of reqs, because the sent payload gets it from FOutBuffer[5] instead.
				reqs[0] = /* SSH_MSG_USERAUTH_REQUEST */ 50;
				hash.Update(reqs, 0, 1);
				SBUtils.__Global.ReleaseArray(ref reqs);
				// From here reqs gathers exactly the bytes that follow the type byte in the sent
				// message: user name, service, method, a true boolean, algorithm name and key
				// blob.
				byte[] userName = EncodeString(FUserName);
				reqs = SBSSHUtils.__Global.WriteString(userName, false);
				SBUtils.__Global.ReleaseArray(ref userName);
				reqb = reqs;
				part = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
				reqs = SBUtils.__Global.SBConcatArrays(reqb, part);
				SBUtils.__Global.ReleaseArray(ref reqb);
				SBUtils.__Global.ReleaseArray(ref part);
				reqb = reqs;
				part = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);
				reqs = SBUtils.__Global.SBConcatArrays(reqb, part);
				SBUtils.__Global.ReleaseArray(ref reqb);
				SBUtils.__Global.ReleaseArray(ref part);
				reqb = reqs;
				part = SBSSHUtils.__Global.WriteBoolean(true);
				reqs = SBUtils.__Global.SBConcatArrays(reqb, part);
				SBUtils.__Global.ReleaseArray(ref reqb);
				SBUtils.__Global.ReleaseArray(ref part);
				reqb = reqs;
				// FSSH2UserauthAlgName and FSSH2UserauthKeyBlob are appended as they are; no
				// length prefix is added here.
				reqs = SBUtils.__Global.SBConcatArrays(reqb, FSSH2UserauthAlgName);
				SBUtils.__Global.ReleaseArray(ref reqb);
				reqb = reqs;
				reqs = SBUtils.__Global.SBConcatArrays(reqb, FSSH2UserauthKeyBlob);
				SBUtils.__Global.ReleaseArray(ref reqb);
				hash.Update(reqs, 0, (reqs != null) ? reqs.Length : 0);
				dig = hash.Finish();
			}
			finally
			{
				// The hash object is freed even when an Update or Finish call throws.
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (TElHashFunction)hashObject;
			}
			// reqs is still needed as the message body, so it is cloned into reqb before reqs is
			// resized and reused to hold the digest.
			reqb = SBUtils.__Global.CloneArray(reqs);
			SBUtils.__Global.SetLength(ref reqs, dig.Length);
			SBUtils.__Global.SBMove(dig, 0, reqs, 0, reqs.Length);
			SBUtils.__Global.ReleaseArray(ref dig);
			// Only the digest is passed for signing, together with the zero-based key index.
			sig = SSH2CalculateSignature(reqs, FSSH2LastKeyIndex - 1);
			FOutBuffer[5] = /* SSH_MSG_USERAUTH_REQUEST */ 50;
			// The saved body gets the signature appended as one length-prefixed string, and the
			// result is the payload copied to offset 6.
			reqs = reqb;
			part = SBSSHUtils.__Global.WriteString(sig, false);
			SBUtils.__Global.ReleaseArray(ref sig);
			reqb = SBUtils.__Global.SBConcatArrays(reqs, part);
			SBUtils.__Global.ReleaseArray(ref reqs);
			SBUtils.__Global.ReleaseArray(ref part);
			SBUtils.__Global.SBMove(reqb, 0, FOutBuffer, 6, reqb.Length);
			// reqb is released whether or not the send throws.
			try
			{
				SSH2SendOnTransportLayer(1 + reqb.Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref reqb);
			}
		}
		
		/// <summary>
		/// Starts keyboard-interactive authentication. It reports the attempt through
		/// DoAuthenticationAttempt and records method 16 in FSSH2LastUserauthMethod. It then sends
		/// the user name, service and method name, followed by two empty strings.
		/// </summary>
		protected internal void SSH2SendUserauthRequestKeyboardInteractive()
		{
			DoAuthenticationAttempt(16, null);
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBCommon.TSBCustomDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestKeyboardInteractive", "Attempting keyboard authentication. Username: " + FUserName);
			}
			FSSH2LastUserauthMethod = 16;
			FOutBuffer[5] = /* SSH_MSG_USERAUTH_REQUEST */ 50;
			byte[] buffer, prev, part;
			byte[] userName = EncodeString(FUserName);
			prev = SBSSHUtils.__Global.WriteString(userName, false);
			part = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			buffer = SBUtils.__Global.SBConcatArrays(prev, part);
			SBUtils.__Global.ReleaseArray(ref prev);
			SBUtils.__Global.ReleaseArray(ref part);
			SBUtils.__Global.ReleaseArray(ref userName);
			prev = buffer;
			part = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_KEYBOARD_INTERACTIVE, false);
			buffer = SBUtils.__Global.SBConcatArrays(prev, part);
			SBUtils.__Global.ReleaseArray(ref prev);
			SBUtils.__Global.ReleaseArray(ref part);
			prev = buffer;
			part = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
			// The same encoded empty string is listed twice, so one array fills both trailing
			// fields and is released only once below.
			buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { prev, part, part });
			SBUtils.__Global.ReleaseArray(ref prev);
			SBUtils.__Global.ReleaseArray(ref part);
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, (buffer != null) ? buffer.Length : 0);
			try
			{
				SSH2SendOnTransportLayer(1 + ((buffer != null) ? buffer.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buffer);
			}
		}
		
		/// <summary>
		/// Answers a server info request with exactly Count strings after a 4-byte count. Positions
		/// beyond Response.Count are sent as empty strings, and extra entries in Response are
		/// ignored. Count 3 with one response sends that response and two empty strings; Count 0
		/// sends only the count.
		/// </summary>
		protected internal void SSH2SendUserauthInfoResponse(SBStringList.TElStringList Response, int Count)
		{
			FOutBuffer[5] = /* SSH_MSG_USERAUTH_INFO_RESPONSE */ 61;
			var buffer = SBUtils.__Global.GetBytes32((uint)Count);
			for (int i = 0; i <= Count - 1; i++)
			{
				string str;
				if (i < Response.Count)
				{
					str = Response[i];
				}
				else
				{
					str = "";
				}
				// Each answer goes through EncodeString, the same conversion used for user names,
				// before it is length-prefixed.
				var encoded = EncodeString(str);
				var prev = buffer;
				var part = SBSSHUtils.__Global.WriteString(encoded, false);
				buffer = SBUtils.__Global.SBConcatArrays(prev, part);
				SBUtils.__Global.ReleaseArray(ref encoded);
				SBUtils.__Global.ReleaseString(ref str);
				SBUtils.__Global.ReleaseArray(ref prev);
				SBUtils.__Global.ReleaseArray(ref part);
			}
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Data is copied raw after the type byte; null Data sends a message holding only the type
		/// byte.
		/// </summary>
		protected internal void SSH2SendRequestSuccess(byte[] Data)
		{
			FOutBuffer[5] = /* SSH_MSG_REQUEST_SUCCESS */ 81;
			int count = (Data != null) ? Data.Length : 0;
			SBUtils.__Global.SBMove(Data, 0, FOutBuffer, 6, count);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		protected internal void SSH2SendRequestFailure()
		{
			// The payload is the type byte alone, hence the length 1.
			FOutBuffer[5] = /* SSH_MSG_REQUEST_FAILURE */ 82;
			SSH2SendOnTransportLayer(1);
		}
		
		/// <summary>
		/// Confirms a channel request with the 4-byte channel number as the whole payload, so five
		/// bytes go to the transport layer. The debug line is written only when a dumper is
		/// installed and its level is not dlNone.
		/// </summary>
		protected internal void SSH2SendChannelSuccess(uint Channel)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBCommon.TSBCustomDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelSuccess", "Channel: " + SBStrUtils.__Global.IntToStr((long)Channel));
			}
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_SUCCESS */ 99;
			var buffer = SBUtils.__Global.GetBytes32(Channel);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Same layout as SSH2SendChannelSuccess; only the message type differs.
		/// </summary>
		protected internal void SSH2SendChannelFailure(uint Channel)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBCommon.TSBCustomDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelFailure", "Channel: " + SBStrUtils.__Global.IntToStr((long)Channel));
			}
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_FAILURE */ 100;
			var buffer = SBUtils.__Global.GetBytes32(Channel);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Opens a session channel. The fields follow the SSH channel-open layout of channel type,
		/// sender channel, initial window size and maximum packet size. So 32768 fills the window
		/// slot and FCurMaxPacketSize fills the packet slot.
		/// </summary>
		protected internal void SSH2SendChannelOpenSession(uint Channel)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_OPEN */ 90;
			var __tmpresult = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_SESSION, false);
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBUtils.__Global.GetBytes32(32768u);
			var __tmpBuffer3 = SBUtils.__Global.GetBytes32((uint)FCurMaxPacketSize);
			var buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpresult, __tmpBuffer1, __tmpBuffer2, __tmpBuffer3 });
			SBUtils.__Global.ReleaseArray(ref __tmpresult);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Opens a direct-tcpip channel with the same leading fields as a session open, except that
		/// the maximum packet size is a fixed 16384 rather than FCurMaxPacketSize. The target host
		/// and the originator address follow as strings, each followed by its port.
		/// </summary>
		protected internal void SSH2SendChannelOpenDirectTcpIp(uint Channel, byte[] Host, ushort Port, byte[] OrigIP, ushort OrigPort)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_OPEN */ 90;
			var __tmpresult = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_DIRECT_TCPIP, false);
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBUtils.__Global.GetBytes32(32768u);
			var __tmpBuffer3 = SBUtils.__Global.GetBytes32(16384u);
			var buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpresult, __tmpBuffer1, __tmpBuffer2, __tmpBuffer3 });
			SBUtils.__Global.ReleaseArray(ref __tmpresult);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			__tmpresult = buffer;
			var __tmpresult_2 = SBSSHUtils.__Global.WriteString(Host, false);
			// The 16-bit ports are widened to 32-bit fields; port 22 becomes the 4-byte value 22.
			__tmpBuffer2 = SBUtils.__Global.GetBytes32((uint)Port);
			var __tmpresult_3 = SBSSHUtils.__Global.WriteString(OrigIP, false);
			var __tmpBuffer1_2 = SBUtils.__Global.GetBytes32((uint)OrigPort);
			var __tmpresult_4 = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpresult, __tmpresult_2, __tmpBuffer2, __tmpresult_3, __tmpBuffer1_2 });
			SBUtils.__Global.ReleaseArray(ref __tmpresult);
			SBUtils.__Global.ReleaseArray(ref __tmpresult_2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpresult_3);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1_2);
			int count = (__tmpresult_4 != null) ? __tmpresult_4.Length : 0;
			SBUtils.__Global.SBMove(__tmpresult_4, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref __tmpresult_4);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Requests a pseudo-terminal on the channel. The terminal type, size and modes come from
		/// the TerminalInfo of the tunnel bound to this remote channel, when that tunnel is a
		/// shell, command or X11 tunnel.
		/// </summary>
		protected internal void SSH2SendChannelRequestPty(uint Channel)
		{
			TElTerminalInfo info = null;
			var tunnel = SSH1GetTunnelConnectionByRemoteChannel(Channel).Tunnel;
			if ((tunnel) is TElShellSSHTunnel)
				info = ((TElShellSSHTunnel)tunnel).TerminalInfo;
			else
			if ((tunnel) is TElCommandSSHTunnel)
				info = ((TElCommandSSHTunnel)tunnel).TerminalInfo;
			else
			if ((tunnel) is TElX11ForwardSSHTunnel)
				info = ((TElX11ForwardSSHTunnel)tunnel).TerminalInfo;

			// Any other tunnel type leaves info null, and the terminal type falls back to vt100.
			byte[] term;
			if (info != null)
				term = SBUtils.__Global.BytesOfString(info.TerminalType);
			else
				term = SBUtils.__Global.BytesOfString("vt100");

			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;

			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_PTY_REQ, false);
			// The reply flag is true, so the server is asked to confirm the pty.
			var __tmpBuffer3 = SBSSHUtils.__Global.WriteBoolean(true);
			var __tmpBuffer4 = SBSSHUtils.__Global.WriteString(term, false);
			var buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpBuffer1, __tmpBuffer2, __tmpBuffer3, __tmpBuffer4 });
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer4);
			SBUtils.__Global.ReleaseArray(ref term);
			var __tmpresult = buffer;
			byte[] w, h, pw, ph;
			// Sizes go out as columns, rows, pixel width and pixel height. Without info the
			// defaults are 80 by 24, with zero pixel dimensions.
			if (info != null)
			{
				w = SBUtils.__Global.GetBytes32((uint)info.Cols);
				h = SBUtils.__Global.GetBytes32((uint)info.Rows);
				pw = SBUtils.__Global.GetBytes32((uint)info.Width);
				ph = SBUtils.__Global.GetBytes32((uint)info.Height);
			}
			else
			{
				w = SBUtils.__Global.GetBytes32(80u);
				h = SBUtils.__Global.GetBytes32(24u);
				pw = SBUtils.__Global.GetBytes32(0u);
				ph = SBUtils.__Global.GetBytes32(0u);
			}
			var __tmpBuffer1_2 = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpresult, w, h, pw, ph });
			SBUtils.__Global.ReleaseArray(ref __tmpresult);
			SBUtils.__Global.ReleaseArray(ref w);
			SBUtils.__Global.ReleaseArray(ref h);
			SBUtils.__Global.ReleaseArray(ref pw);
			SBUtils.__Global.ReleaseArray(ref ph);
			// SSH2EncodePtyModes is called even when info is null, and its result is sent as a
			// single length-prefixed string.
			var modes = SSH2EncodePtyModes(info);
			var __tmpresult_2 = SBSSHUtils.__Global.WriteString(modes, false);
			var __tmpresult_3 = SBUtils.__Global.SBConcatArrays(__tmpBuffer1_2, __tmpresult_2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1_2);
			SBUtils.__Global.ReleaseArray(ref modes);
			SBUtils.__Global.ReleaseArray(ref __tmpresult_2);
			int count = (__tmpresult_3 != null) ? __tmpresult_3.Length : 0;
			SBUtils.__Global.SBMove(__tmpresult_3, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref __tmpresult_3);
			SSH2SendOnTransportLayer(1 + count);
		}
				
		/// <summary>
		/// Requests a shell on the channel with the reply flag set, so the payload is channel,
		/// request name and a true boolean.
		/// </summary>
		protected internal void SSH2SendChannelRequestShell(uint Channel)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpresult = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_SHELL, false);
			var __tmpBuffer1_2 = SBSSHUtils.__Global.WriteBoolean(true);
			var buffer = SBUtils.__Global.SBConcatArrays(__tmpBuffer1, __tmpresult, __tmpBuffer1_2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpresult);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1_2);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Requests execution of Command; the command goes through EncodeString and is sent as one
		/// string after a true reply flag.
		/// </summary>
		protected internal void SSH2SendChannelRequestExec(uint Channel, string Command)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_EXEC, false);
			var __tmpBuffer3 = SBSSHUtils.__Global.WriteBoolean(true);
			var __tmpp_2 = EncodeString(Command);
			var __tmpBuffer4 = SBSSHUtils.__Global.WriteString(__tmpp_2, false);
			var buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpBuffer1, __tmpBuffer2, __tmpBuffer3, __tmpBuffer4 });
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			SBUtils.__Global.ReleaseArray(ref __tmpp_2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer4);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Sends a keepalive channel request with the reply flag false, so the payload is channel,
		/// request name and one boolean.
		/// </summary>
		protected internal void SSH2SendChannelRequestKeepAlive(uint Channel)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_KEEPALIVE, false);
			var __tmpBuffer3 = SBSSHUtils.__Global.WriteBoolean(false);
			var buffer = SBUtils.__Global.SBConcatArrays(__tmpBuffer1, __tmpBuffer2, __tmpBuffer3);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// SubSystem is sent as raw bytes without EncodeString, so the caller supplies the name
		/// already encoded.
		/// </summary>
		protected internal void SSH2SendChannelRequestSubsystem(uint Channel, byte[] SubSystem)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_SUBSYSTEM, false);
			var __tmpBuffer3 = SBSSHUtils.__Global.WriteBoolean(true);
			var __tmpBuffer4 = SBSSHUtils.__Global.WriteString(SubSystem, false);
			var buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpBuffer1, __tmpBuffer2, __tmpBuffer3, __tmpBuffer4 });
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer4);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Requests X11 forwarding with the reply flag true and the single-connection flag false.
		/// AuthProto, the cookie and the screen number follow in that order.
		/// </summary>
		protected internal void SSH2SendChannelRequestX11(uint Channel, byte[] AuthProto, int ScreenNumber, byte[] Cookie)
		{
			byte[] buffer;
			byte[] cookie = null;
			byte[] hexChars = new byte[] { 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 97, 98, 99, 100, 101, 102 };
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;
			int cookieLength = (Cookie != null) ? Cookie.Length : 0;
			// An empty or null Cookie is replaced by 32 bytes. Each byte is taken from the
			// 16-entry hexChars table at an index from SBRndGenerate(16u).
			if (cookieLength == 0)
			{
				SBUtils.__Global.SetLength(ref cookie, 32);
				for (int i = 0; i <= 31; i++)
				{
					cookie[i] = hexChars[(int)SBRandom.__Global.SBRndGenerate(16u)];
				}
			}
			else
				cookie = SBUtils.__Global.CloneArray(Cookie);

			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X11_REQ, false);
			var __tmpBuffer3 = SBSSHUtils.__Global.WriteBoolean(true);
			var __tmpBuffer4 = SBSSHUtils.__Global.WriteBoolean(false);
			var __tmpBuffer5 = SBSSHUtils.__Global.WriteString(AuthProto, false);
			var __tmpBuffer6 = SBSSHUtils.__Global.WriteString(cookie, false);
			var __tmpBuffer7 = SBUtils.__Global.GetBytes32((uint)ScreenNumber);

			buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpBuffer1, __tmpBuffer2, __tmpBuffer3, __tmpBuffer4, __tmpBuffer5, __tmpBuffer6, __tmpBuffer7 });
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer4);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer5);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer6);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer7);
			// ReleaseArray acts on the local cookie, not on the caller's Cookie argument.
			SBUtils.__Global.ReleaseArray(ref cookie);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Sends a signal request with the reply flag false, so the server is not asked to confirm
		/// it; Signal is sent raw as one string.
		/// </summary>
		protected internal void SSH2SendChannelRequestSignal(uint Channel, byte[] Signal)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_SIGNAL, false);
			var __tmpBuffer3 = SBSSHUtils.__Global.WriteBoolean(false);
			var __tmpBuffer4 = SBSSHUtils.__Global.WriteString(Signal, false);
			var buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpBuffer1, __tmpBuffer2, __tmpBuffer3, __tmpBuffer4 });
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer4);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Sends an environment request with the reply flag false; VarName and VarValue are sent
		/// raw as two separate strings.
		/// </summary>
		protected internal void SSH2SendChannelRequestEnv(uint Channel, byte[] VarName, byte[] VarValue)
		{
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_REQUEST */ 98;
			var __tmpBuffer1 = SBUtils.__Global.GetBytes32(Channel);
			var __tmpBuffer2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_ENV, false);
			var __tmpBuffer3 = SBSSHUtils.__Global.WriteBoolean(false);
			var __tmpBuffer4 = SBSSHUtils.__Global.WriteString(VarName, false);
			var __tmpBuffer5 = SBSSHUtils.__Global.WriteString(VarValue, false);
			var buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { __tmpBuffer1, __tmpBuffer2, __tmpBuffer3, __tmpBuffer4, __tmpBuffer5 });
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer1);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer2);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer3);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer4);
			SBUtils.__Global.ReleaseArray(ref __tmpBuffer5);
			int count = (buffer != null) ? buffer.Length : 0;
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, count);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(1 + count);
		}
		
		/// <summary>
		/// Closes the channel. The payload is a fixed 4-byte channel number, so the length passed
		/// is always 5.
		/// </summary>
		protected internal void SSH2SendChannelClose(uint Channel)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBCommon.TSBCustomDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelClose", "Channel: " + SBStrUtils.__Global.IntToStr((long)Channel));
			}
			FOutBuffer[5] = /* SSH_MSG_CHANNEL_CLOSE */ 97;
			var buffer = SBUtils.__Global.GetBytes32(Channel);
			SBUtils.__Global.SBMove(buffer, 0, FOutBuffer, 6, 4);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SSH2SendOnTransportLayer(5);
		}
	}
}
