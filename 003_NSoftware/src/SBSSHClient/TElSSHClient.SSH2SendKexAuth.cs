/*
 * Builds and sends the client's outgoing SSH-2 key-exchange, service and user-authentication
 * messages. The message senders write a message code at FOutBuffer[5], lay the payload right after
 * it, and pass the payload length, message byte included, to SSH2SendOnTransportLayer. The bytes
 * before index 5 are not written here, and each call overwrites the shared buffer left by the
 * previous one. Key-exchange senders also record state that the rest of the handshake reads: the
 * client cookie, the KEXINIT payload, the encoded DH value and the FKexActive and FKexInitSent
 * flags. Authentication senders record the method tried in FSSH2LastUserauthMethod.
 */
using System;
using System.CodeDom.Compiler;
using System.Security.Permissions;
using SBConstants;
using SBSSHCommon;
using SBUtils;
using SBSSHUtils;
using SBSSHKeyStorage;
using SBSSHPacketUtils;
using SBSSHConstants;
using SBSSHSFTP;
using SBSSHSFTPUtils;
using SBSSHFileUtils;
using SBSSHTunnelCommon;
using SBCustomCertStorage;
using SBDSAUtils;
using SBRSAUtils;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBX509;
using SBSimpleSymmetricCrypto;
using SBSSHKeyUtils;
using SBStrUtils;
using SBMath;
using SBBlowfish;
using SBRandom;
using SBTwofish;
using SBThreading;
using SBTypes;
using SBPEM;
using SBSRP;
using SBCrypto;
using Blf = SBBlowfish;
 
namespace SBSSHClient
{
	public partial class TElSSHClient : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Values stored in FSSH2LastUserauthMethod to record which user-authentication request was
		/// sent last; -1 marks the "none" request.
		/// </summary>
		private const int SSH2AuthMethodNone = -1;
		private const int SSH2AuthMethodPublicKey = 2;
		private const int SSH2AuthMethodPassword = 4;
		private const int SSH2AuthMethodHostBased = 8;
		/// <summary>
		/// Compared with a stored key's Algorithm field to decide whether the host-based signature
		/// digest depends on the key's curve.
		/// </summary>
		private const int SSH2KeyAlgorithmECC = 2;
		private const int SSH2ErrorInternal = 200;
		/// <summary>
		/// Algorithm identifiers passed to TElHashFunction when the host-based request's signed
		/// data is hashed.
		/// </summary>
		private const int SSH2DigestSHA1 = 28929;
		private const int SSH2DigestSHA256 = 28932;
		private const int SSH2DigestSHA384 = 28933;
		private const int SSH2DigestSHA512 = 28934;

		protected internal void SSH2SendKexInit()
		{
			// 20 is the SSH_MSG_KEXINIT message number of the SSH transport protocol.
			FOutBuffer[5] = 20;
			int cookie_off = 5;
			int i;
			// Sixteen random cookie bytes go to indexes 6 through 21. A copy stays in
			// FClientCookie so the cookie can be read after the buffer is reused.
			for (i = 0; i <= 15; i++)
			{
				FClientCookie[i] = (Byte)SBRandom.__Global.SBRndGenerate(255u);
				FOutBuffer[cookie_off + i + 1] = FClientCookie[i];
			}

			// The first name-list starts at 22, right after the message byte at 5 and the 16
			// cookie bytes.
			int off = 17 + cookie_off;
			
			// The ten name-lists follow in the order the KEXINIT payload requires: kex, host key,
			// then the client-to-server and server-to-client cipher, MAC, compression and language
			// lists. A null list adds no bytes and leaves the offset unchanged.
			byte[] arr = WriteKexAlgorithms();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteServerHostKeyAlgorithms();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteEncAlgorithmsCS();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteEncAlgorithmsSC();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteMACAlgorithmsCS();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteMACAlgorithmsSC();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteCompAlgorithmsCS();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteCompAlgorithmsSC();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteLanguagesCS();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			arr = WriteLanguagesSC();
			SBUtils.__Global.SBMove(arr, 0, FOutBuffer, off, arr == null ? 0 : arr.Length);
			off += (arr == null ? 0 : arr.Length);
			SBUtils.__Global.ReleaseArray(ref arr);

			// Here off points just past the last name-list. These five bytes are the
			// first-kex-packet-follows flag and the reserved uint32, all zero.
			FOutBuffer[off] = 0; // kex_first_packet_follows
			FOutBuffer[off + 1] = 0; // reserved uint32
			FOutBuffer[off + 2] = 0;
			FOutBuffer[off + 3] = 0;
			FOutBuffer[off + 4] = 0;

			// paddingless_off is the payload length without the five trailer bytes, so
			// paddingless_off + 5 always equals off. If every list were null, off = 22 and the
			// payload is 22 bytes: 1 message byte, 16 cookie bytes and 5 trailer bytes.
			int paddingless_off = off - 5;

			// The exact KEXINIT payload is copied out before sending, because the SSH exchange
			// hash covers the client's KEXINIT payload and FOutBuffer is reused by later messages.
			SBUtils.__Global.SetLength(ref FHandshakeParams.ClientKexInit, paddingless_off + 5);
			SBUtils.__Global.SBMove(FOutBuffer, 5, FHandshakeParams.ClientKexInit, 0, paddingless_off + 5);

			// The flag is set before the send call, so it is already true once the message is on
			// the wire.
			FKexActive = true;

			SSH2SendOnTransportLayer(paddingless_off + 5);
		}

		protected internal void SSH2SendKexECDHInit()
		{
			int off = 5;
			FOutBuffer[off] = SSH_MSG_KEX_ECDH_INIT;
			// The raw point is placed four bytes past the message byte, the position it takes
			// inside a length-prefixed string.
			SBUtils.__Global.SBMove(FECDHParams.Q, 0, FOutBuffer, off + 4 + 1, FECDHParams.Q == null ? 0 : FECDHParams.Q.Length);
			// WriteString produces the string form, a four-byte length followed by the bytes. It
			// is copied over index 6 onward, so the length prefix lands in front of the point. For
			// a 65-byte point the string is 69 bytes and 70 bytes are sent.
			byte[] temp = SBSSHUtils.__Global.WriteString(FECDHParams.Q, false);
			int uint32len = temp == null ? 0 : temp.Length;
			SBUtils.__Global.SBMove(temp, 0, FOutBuffer, off + 1, uint32len);
			SBUtils.__Global.ReleaseArray(ref temp);
			SSH2SendOnTransportLayer(uint32len + 1);
		}

		protected internal void SSH2SendKexC25519Init()
		{
			int off = 5;
			// X25519 uses the same ECDH init message code as the elliptic-curve exchange, with the
			// 32-byte public key as the string. That gives a 36-byte string and a 37-byte payload.
			FOutBuffer[off] = SSH_MSG_KEX_ECDH_INIT;
			SBUtils.__Global.SBMove(FC25519Params.PublicKey, 0, FOutBuffer, off + 4 + 1, FC25519Params.PublicKey == null ? 0 : FC25519Params.PublicKey.Length);
			byte[] temp = SBSSHUtils.__Global.WriteString(FC25519Params.PublicKey, false);
			int uint32len = temp == null ? 0 : temp.Length;
			SBUtils.__Global.SBMove(temp, 0, FOutBuffer, off + 1, uint32len);
			SBUtils.__Global.ReleaseArray(ref temp);
			SSH2SendOnTransportLayer(uint32len + 1);
		}

		protected internal void SSH2SendKexC448Init()
		{
			int off = 5;
			// Same layout as the X25519 init. A 56-byte X448 public key gives a 60-byte string and
			// a 61-byte payload.
			FOutBuffer[off] = SSH_MSG_KEX_ECDH_INIT;
			SBUtils.__Global.SBMove(FC448Params.PublicKey, 0, FOutBuffer, off + 4 + 1, FC448Params.PublicKey == null ? 0 : FC448Params.PublicKey.Length);
			byte[] temp = SBSSHUtils.__Global.WriteString(FC448Params.PublicKey, false);
			int uint32len = temp == null ? 0 : temp.Length;
			SBUtils.__Global.SBMove(temp, 0, FOutBuffer, off + 1, uint32len);
			SBUtils.__Global.ReleaseArray(ref temp);
			SSH2SendOnTransportLayer(uint32len + 1);
		}

		protected internal void SSH2SendKexDHGexInit()
		{
			int off = 5;
			FOutBuffer[off] = SSH_MSG_KEXDH_GEX_INIT;
			// Computes the public value E = G^X mod P from the group parameters stored in
			// FDHParams.
			SBMath.__Global.LMModPower(FDHParams.G, FDHParams.X, FDHParams.P, ref FDHParams.E, null, null, false);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), nameof(SSH2SendKexDHGexInit), ""); 
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), nameof(SSH2SendKexDHGexInit), "DHG=" + SBMath.__Global.LToStr(FDHParams.G)); 
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), nameof(SSH2SendKexDHGexInit), "DHP=" + SBMath.__Global.LToStr(FDHParams.P)); 
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), nameof(SSH2SendKexDHGexInit), "DHE=" + SBMath.__Global.LToStr(FDHParams.E)); 
			}
			    
			// temp is a fixed 10000-byte scratch buffer, and i is in/out. It enters as the
			// buffer's capacity, and LIntToPointer sets it to the number of bytes it wrote for E.
			byte[] temp = null; 
			int i = 10000; 
			SBUtils.__Global.SetLength(ref temp, i);
			SBUtils.__Global.LIntToPointer(FDHParams.E, ref temp, ref i);

			// Only the first i bytes are encoded as an SSH mpint. The encoded form, with its
			// length prefix, is what goes on the wire and what FHandshakeParams.E keeps as an
			// independent copy.
			byte[] ee = SBSSHUtils.__Global.WriteSSH2MPInt(temp, i); 
			int ee_len = ee == null ? 0 : ee.Length;
			SBUtils.__Global.SBMove(ee, 0, FOutBuffer, off + 1, ee_len);
			FHandshakeParams.E = SBStrUtils.__Global.SBCopy(ee);
			SBUtils.__Global.ReleaseArray(ref ee); 
			SBUtils.__Global.ReleaseArray(ref temp);
			SSH2SendOnTransportLayer(1 + ee_len);
		}

		protected internal void SSH2SendKexRSASecret( byte[] Buffer, int StartIndex, int Size)
		{
			FOutBuffer[5] = SSH_MSG_KEXRSA_SECRET;
			// The explicit four-byte length and Size bytes taken from Buffer at StartIndex form an
			// SSH string. The payload is 1 + 4 + Size bytes.
			byte[] tmp = SBUtils.__Global.GetBytes32((uint)Size);
			SBUtils.__Global.SBMove(tmp, 0, FOutBuffer, 0 + 5 + 1, 4);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FOutBuffer, 0 + 5 + 1 + 4, Size);
			SBUtils.__Global.ReleaseArray(ref tmp);
			SSH2SendOnTransportLayer(Size + 1 + 4);
		}

		protected internal void SSH2SendNewKeys()
		{
			// The message is a single code byte. FKexInitSent is cleared only after it has been
			// handed to the transport layer.
			FOutBuffer[5] = SSH_MSG_NEWKEYS;
			SSH2SendOnTransportLayer(1);
			FKexInitSent = false;
		}

		protected internal void SSH2SendIgnore( byte[] Data )
		{
			FOutBuffer[5] = SSH_MSG_IGNORE;
			// Data is sent as one length-prefixed string, so the payload is 1 + 4 + Data.Length
			// bytes, and 5 bytes for null or empty data.
			byte[] temp = SBSSHUtils.__Global.WriteString(Data, false);
			int i = temp == null ? 0 : temp.Length;
			SBUtils.__Global.SBMove(temp, 0, FOutBuffer, 0 + 5 + 1, i);
			SBUtils.__Global.ReleaseArray(ref temp);
			SSH2SendOnTransportLayer(1 + i);
		}

		protected internal void SSH2FlushConnections()
		{
			// The read lock keeps FChannels stable while it is walked. The finally block releases
			// it even if a SendData call throws.
			FSharedResource.WaitToRead();

			try
			{
				int i;
				// Each channel is cast to TElSSHClientTunnelConnection and sent an empty data
				// block.
				for (i = 0; i <= FChannels.Count - 1; i++)
				{
					( FChannels[i] as TElSSHClientTunnelConnection).SendData(SBUtils.__Global.EmptyArray());
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			
		}
	
		protected internal void SSH2SendServiceRequest( byte[] ServiceName )
		{
			FOutBuffer[5] = SSH_MSG_SERVICE_REQUEST;
			// The string length is written by hand here instead of through WriteString. A null
			// name counts as zero length, giving a 5-byte payload; a 12-byte name gives 17 bytes.
			byte[] temp = SBUtils.__Global.GetBytes32((uint)(ServiceName == null ? 0 : ServiceName.Length));
			SBUtils.__Global.SBMove(temp, 0, FOutBuffer, 0 + 5 + 1, 4);
			SBUtils.__Global.SBMove(ServiceName, 0, FOutBuffer, 0 + 5 + 1 + 4, ServiceName == null ? 0 : ServiceName.Length);
			SBUtils.__Global.ReleaseArray(ref temp);
			SSH2SendOnTransportLayer(5 + (ServiceName == null ? 0 : ServiceName.Length));
		}

		protected internal void SSH2SendUserauthRequestNone()
		{
			// The "none" request carries only the user name, the connection-service name and the
			// method name "none", with no credentials.
			FSSH2LastUserauthMethod = SSH2AuthMethodNone;
			FOutBuffer[5] = SSH_MSG_USERAUTH_REQUEST;
			byte[] encodedName = EncodeString(FUserName);
			byte[] user = SBSSHUtils.__Global.WriteString(encodedName, false);
			byte[] connection = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			byte[] service_n = SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("none"), false);
			byte[] temp = SBUtils.__Global.SBConcatArrays(user, connection, service_n);
			SBUtils.__Global.ReleaseArray(ref user);
			SBUtils.__Global.ReleaseArray(ref connection);
			SBUtils.__Global.ReleaseArray(ref service_n);
			int i = temp == null ? 0 : temp.Length;
			SBUtils.__Global.SBMove(temp, 0, FOutBuffer, 0 + 5 + 1, i);
			SBUtils.__Global.ReleaseArray(ref temp);
			SSH2SendOnTransportLayer(1 + i);
		}

		protected internal void SSH2SendUserauthRequestPassword(bool ChangePass, string NewPassword)
		{
			// The attempt is reported before the packet is built. The method constant is recorded
			// in FSSH2LastUserauthMethod after the debug line.
			DoAuthenticationAttempt(SSH2AuthMethodPassword, null);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), nameof(SSH2SendUserauthRequestPassword), "Attempting password authentication. Username: " + FUserName); 
			    
			FSSH2LastUserauthMethod = SSH2AuthMethodPassword;
			byte[] encodedName = EncodeString(FUserName);
			byte[] encodedPassword = EncodeString(FPassword);
			byte[] encodedNewPassword = EncodeString(NewPassword);

			FOutBuffer[5] = SSH_MSG_USERAUTH_REQUEST;
			byte[] user = SBSSHUtils.__Global.WriteString(encodedName, false);
			byte[] connection = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			byte[] service_n = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PASSWORD, false);
			byte[] temp = SBUtils.__Global.SBConcatArrays(user, connection, service_n);
			SBUtils.__Global.ReleaseArray(ref user);
			SBUtils.__Global.ReleaseArray(ref connection);
			SBUtils.__Global.ReleaseArray(ref service_n);
			// The boolean field selects the layout. With true, the current and new passwords both
			// follow, for a password change. With false, only the current password follows.
			if (ChangePass)
			{
				byte[] tomchange = SBSSHUtils.__Global.WriteBoolean(true);
				byte[] passwd =   SBSSHUtils.__Global.WriteString(encodedPassword, false);
				byte[] newpasswd =  SBSSHUtils.__Global.WriteString(encodedNewPassword, false);
				byte[] temp1 = temp;
				temp = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { temp1, tomchange, passwd, newpasswd });
				SBUtils.__Global.ReleaseArray(ref tomchange);
				SBUtils.__Global.ReleaseArray(ref passwd);
				SBUtils.__Global.ReleaseArray(ref newpasswd);
				SBUtils.__Global.ReleaseArray(ref temp1);
			}
			else
			{
				byte[] tomchange = SBSSHUtils.__Global.WriteBoolean(false);
				byte[] passwd =  SBSSHUtils.__Global.WriteString(encodedPassword, false);
				byte[] temp1 = temp;
				temp = SBUtils.__Global.SBConcatArrays(temp1, tomchange, passwd);
				SBUtils.__Global.ReleaseArray(ref tomchange);
				SBUtils.__Global.ReleaseArray(ref passwd);
				SBUtils.__Global.ReleaseArray(ref temp1);
			}

			// The encoded credentials are released as soon as the payload has been copied into
			// FOutBuffer. The copy in the buffer is the only one still used for sending.
			int i = temp == null ? 0 : temp.Length;
			SBUtils.__Global.SBMove(temp, 0, FOutBuffer, 0 + 5 + 1, i);
			SBUtils.__Global.ReleaseArray(ref encodedName);
			SBUtils.__Global.ReleaseArray(ref encodedPassword);
			SBUtils.__Global.ReleaseArray(ref encodedNewPassword);
			SBUtils.__Global.ReleaseArray(ref temp);
			// The begin and end markers bracket the send, so any dump output produced while this
			// password-bearing packet is sent falls between them.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), 
					nameof(SSH2SendUserauthRequestPassword), "------BEGIN CRITICAL DATA------"); 
			    
			SSH2SendOnTransportLayer(1 + i);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), nameof(SSH2SendUserauthRequestPassword), "------END CRITICAL DATA------"); 
		}

		protected internal void SSH2SendUserauthRequestPublickey(byte[] AlgName, byte[] PublicKeyBlob)
		{
			FSSH2LastUserauthMethod = SSH2AuthMethodPublicKey;
			FOutBuffer[5] = SSH_MSG_USERAUTH_REQUEST;
			// The encoded algorithm name and key blob are stored in fields instead of being
			// released like the other pieces. The host-based request fills the same fields.
			FSSH2UserauthAlgName = SBSSHUtils.__Global.WriteString(AlgName, false);
			FSSH2UserauthKeyBlob = SBSSHUtils.__Global.WriteString(PublicKeyBlob, false);
			byte[] encodedName = EncodeString(FUserName);

			byte[] username = SBSSHUtils.__Global.WriteString(encodedName, false);
			SBUtils.__Global.ReleaseArray(ref encodedName);
			byte[] connection = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			byte[] temp = SBUtils.__Global.SBConcatArrays(username, connection);
			SBUtils.__Global.ReleaseArray(ref username);
			SBUtils.__Global.ReleaseArray(ref connection);
			username = temp;
			byte[] service_n = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);
			temp = SBUtils.__Global.SBConcatArrays(username, service_n);
			SBUtils.__Global.ReleaseArray(ref username);
			SBUtils.__Global.ReleaseArray(ref service_n);
			// The false boolean marks a request that carries no signature, only the algorithm name
			// and key blob.
			byte[] tomchange = SBSSHUtils.__Global.WriteBoolean(false);
			username = SBUtils.__Global.SBConcatArrays(temp, tomchange);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref tomchange);
			temp = username;
			username = SBUtils.__Global.SBConcatArrays(temp, FSSH2UserauthAlgName);
			SBUtils.__Global.ReleaseArray(ref temp);
			temp = username;
			username = SBUtils.__Global.SBConcatArrays(temp, FSSH2UserauthKeyBlob);
			SBUtils.__Global.ReleaseArray(ref temp);

			int i = username == null ? 0 : username.Length;
			SBUtils.__Global.SBMove(username, 0, FOutBuffer, 0 + 5 + 1, i);
			SBUtils.__Global.ReleaseArray(ref username);
			SSH2SendOnTransportLayer(1 + i);
		}

		protected internal void SSH2SendUserauthRequestHostbased(byte[] AlgName, byte[] PublicKeyBlob)
		{
			FSSH2LastUserauthMethod = SSH2AuthMethodHostBased;
			FOutBuffer[5] = SSH_MSG_USERAUTH_REQUEST;
			FSSH2UserauthAlgName = SBSSHUtils.__Global.WriteString(AlgName, false);
			FSSH2UserauthKeyBlob = SBSSHUtils.__Global.WriteString(PublicKeyBlob, false);
			byte[] encodedName = EncodeString(FUserName);
			byte[] encodedClientUser = EncodeString(FClientUserName);
			// The client host name is converted with BytesOfString, while the user names go
			// through EncodeString.
			byte[] encodedClientHost = SBUtils.__Global.BytesOfString(FClientHostName);

			byte[] hostbased_signed_part;
			// FSSH2LastKeyIndex is one-based into FKeyStorage, so valid values run from 1 to
			// Count. A missing storage or an out-of-range index reports an internal error and
			// closes the connection without sending. The method and the encoded fields set above
			// have already been updated by then.
			if (FKeyStorage == null || FSSH2LastKeyIndex - 1 >= FKeyStorage.Count || FSSH2LastKeyIndex - 1 < 0)
			{
				DoError(SSH2ErrorInternal);
				CloseByError("Internal error");
				return;
			}

			int DigestAlg;
			// For ECC keys the digest depends on where the key's curve sits in the 14-entry
			// conversion table. Index 1 or 8 gives SHA256, index 2, 9, 10 or 11 gives SHA384, and
			// any other index gives SHA512. That includes -1 when the curve is not found. All
			// non-ECC keys use SHA1.
			if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == SSH2KeyAlgorithmECC)
			{
				SBPublicKeyCrypto.TElPublicKeyMaterial k = FKeyStorage[FSSH2LastKeyIndex - 1].KeyMaterial;
				int curveId = (k as SBPublicKeyCrypto.TElECKeyMaterial).Curve;
				int ix = -1;
				for (int i = 0; i <= 13; i++)
				{
					if (curveId == SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[i])
					{
						ix = i;
						break;
					}
				}

				switch (ix)
				{
					case 1: case 8:
						DigestAlg = SSH2DigestSHA256;
						break;
					case 2: case 9: case 10: case 11:
						DigestAlg = SSH2DigestSHA384;
						break;
					default:
						DigestAlg = SSH2DigestSHA512;
						break;
				}

			}
			else
				DigestAlg = SSH2DigestSHA1;

			SBHashFunction.TElHashFunction Hash_function = new SBHashFunction.TElHashFunction(DigestAlg, (SBCryptoProv.TElCustomCryptoProvider)null);

			byte[] temp;
			try
			{
				// Calculating signed_part
				temp = SBUtils.__Global.GetBytes32((uint)(FSSH2Params.SessionID == null ? 0 : FSSH2Params.SessionID.Length));
				// The hash input is the session ID as a length-prefixed string, then the single
				// request message byte, then the request body built below.
				Hash_function.Update(temp);
				Hash_function.Update(FSSH2Params.SessionID);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.SetLength(ref temp, 1);
				temp[0] = SSH_MSG_USERAUTH_REQUEST;
				Hash_function.Update(temp);
				SBUtils.__Global.ReleaseArray(ref temp);
				byte[] user = SBSSHUtils.__Global.WriteString(encodedName, false);
				byte[] connection = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
				temp = SBUtils.__Global.SBConcatArrays(user, connection);
				SBUtils.__Global.ReleaseArray(ref user);
				SBUtils.__Global.ReleaseArray(ref connection);
				user = temp;
				byte[] service_n = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED, false);
				temp = SBUtils.__Global.SBConcatArrays(user, service_n);
				SBUtils.__Global.ReleaseArray(ref user);
				SBUtils.__Global.ReleaseArray(ref service_n);
				user = temp;
				temp = SBUtils.__Global.SBConcatArrays(user, FSSH2UserauthAlgName);
				SBUtils.__Global.ReleaseArray(ref user);
				user = temp;
				temp = SBUtils.__Global.SBConcatArrays(user, FSSH2UserauthKeyBlob);
				SBUtils.__Global.ReleaseArray(ref user);
				user = temp;
				// The body gains the client host name and the client user name after the key blob,
				// completing the host-based field order.
				byte[] ch_hname_encoded = SBSSHUtils.__Global.WriteString(encodedClientHost, false);
				temp = SBUtils.__Global.SBConcatArrays(user, ch_hname_encoded);
				SBUtils.__Global.ReleaseArray(ref user);
				SBUtils.__Global.ReleaseArray(ref ch_hname_encoded);
				SBUtils.__Global.ReleaseArray(ref encodedClientHost);
				user = temp;
				byte[] cu_name_encoded = SBSSHUtils.__Global.WriteString(encodedClientUser, false);
				temp = SBUtils.__Global.SBConcatArrays(user, cu_name_encoded);
				SBUtils.__Global.ReleaseArray(ref user);
				SBUtils.__Global.ReleaseArray(ref cu_name_encoded);
				SBUtils.__Global.ReleaseArray(ref encodedClientUser);
				user = temp;
				
				// The body is cloned before the digest replaces temp. The clone, without the
				// session ID or message byte, becomes the packet payload. Only the hash also
				// covers the session ID and message byte.
				hostbased_signed_part = SBUtils.__Global.CloneArray(temp);
				Hash_function.Update(temp);
				temp = Hash_function.Finish();
			}
			finally
			{
				// FreeAndNil takes an object by reference, so the hash is routed through an object
				// variable. This runs even if hashing throws.
				object hashObject = Hash_function;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				Hash_function = (SBHashFunction.TElHashFunction)hashObject;
			}

			// The signature is computed over the finished digest with the same zero-based key
			// index checked above, then wrapped as a length-prefixed string.
			byte[] signature = SBSSHUtils.__Global.WriteString(SSH2CalculateSignature(temp, FSSH2LastKeyIndex - 1), false);
			
			FOutBuffer[5] = SSH_MSG_USERAUTH_REQUEST;
			temp = hostbased_signed_part;
			// The final payload is the body followed by the signature string.
			hostbased_signed_part = SBUtils.__Global.SBConcatArrays(temp, signature);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref signature);
			SBUtils.__Global.SBMove(hostbased_signed_part, 0, FOutBuffer, 0 + 5 + 1, hostbased_signed_part == null ? 0 : hostbased_signed_part.Length);
			try
			{
				// The finally block releases the assembled payload even if sending throws.
				SSH2SendOnTransportLayer(1 + (hostbased_signed_part == null ? 0 : hostbased_signed_part.Length));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref hostbased_signed_part);
			}
		}
	}
}
