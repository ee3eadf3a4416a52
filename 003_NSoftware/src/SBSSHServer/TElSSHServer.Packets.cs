/*
 * Implements the server's per-packet SSH transport work: encrypting and authenticating outgoing
 * packets, decrypting incoming ones, zlib compression in both directions, and parsing the client's
 * DISCONNECT, DEBUG, unknown and KEXINIT messages. Encryption and decryption choose their path
 * from the negotiated algorithm IDs held in fields. ChaCha20-Poly1305 uses a second cipher object
 * for the length field. The AEAD IDs take a fresh nonce per packet. The remaining IDs use a plain
 * cipher plus a separately computed MAC. The parsers read wire offsets after the message-type
 * byte; on malformed input they report error 6 and close the connection.
 */
using System;
using SBUtils;
using SBSSHConstants;
using SBSSHUtils;
using SBSSHCommon;
using SBSymmetricCrypto;
using SBPoly1305;
using SBZlib;
using SBBaseClasses;

namespace SBSSHServer
{
	public partial class TElSSHServer : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Processes one outgoing packet in OutBuffer and returns the tag or MAC to append, or null
		/// when no branch produces one. InBuffer starts with the 4-byte packet length, and Size
		/// counts those 4 bytes. The algorithm IDs 35/36, 31–34 and the MAC IDs 19/20 each select a
		/// different layout of length, ciphertext and tag.
		/// </summary>
		protected internal byte[] SSH2EncryptPacket(byte[] InBuffer, ref byte[] OutBuffer, int Size)
		{
			byte[] Result = default;
			int OutSize = 0;
			byte[] LenBuffer = default;
			byte[] OutBuf = default;
			byte[] Nonce = default;
			byte[] AAD = default;
			byte[] Tag1 = default;
			
			try
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					DoDebug("Executing SSH2EncryptPacket", 2);
				
				if (FEncryptionAlgorithmSC != 14 && FOutputCrypto != null)
				{
					if (FEncryptionAlgorithmSC == 35 || FEncryptionAlgorithmSC == 36)
					{
						// Both ciphers get the same sequence-based nonce: FOutputCrypto1 encrypts
						// only the length, and FOutputCrypto encrypts the payload.
						Nonce = GetServerSequenceNonce();
						
						if (FOutputCrypto1 != null)
						{
							SBUtils.__Global.SwapUInt32((uint)(Size - 4), ref LenBuffer);
							FOutputCrypto1.Nonce = Nonce;
							OutSize = 4;
							SBUtils.__Global.SetLength(ref AAD, 4);
							// The encrypted length lands in AAD. It serves as the associated data
							// for the payload tag and as the first 4 bytes written to OutBuffer.
							FOutputCrypto1.EncryptUpdate(LenBuffer, 0, 4, ref AAD, 0, ref OutSize);
							FOutputCrypto.Nonce = Nonce;
							
							// ID 36 switches Poly1305 to its OpenSSH mode, and ID 35 uses the
							// default mode. Both send and receive set this per packet, so the two
							// sides must agree.
							if (FEncryptionAlgorithmSC == 36)
								((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmOpenSSH;
							else
								((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;

							((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).AAD = AAD;
							OutSize = Size - 4;
							SBUtils.__Global.SetLength(ref OutBuf, OutSize);
							FOutputCrypto.EncryptUpdate(InBuffer, 4, Size - 4, ref OutBuf, 0, ref OutSize);
							SBUtils.__Global.SBMove(AAD, 0, OutBuffer, 0, 4);
							SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, 4, OutSize);
							SBUtils.__Global.SetLength(ref Tag1, 16);
							Tag1 = ((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).Tag;
							SBUtils.__Global.SetLength(ref Result, FOutputCrypto.TagSize);

							// The returned tag is cut to TagSize bytes from the cipher's Tag
							// property.
							for (int i = 0; i <= FOutputCrypto.TagSize - 1; i++)
								Result[i] = Tag1[i];
						}
					}
					else if (FEncryptionAlgorithmSC == 31 || FEncryptionAlgorithmSC == 32 || FEncryptionAlgorithmSC == 33 || FEncryptionAlgorithmSC == 34)
					{
						// IDs 31/32 take a counter-style nonce and 33/34 a GCM-style one. Both
						// calls advance the server-side nonce state, so each packet must pass
						// through here exactly once.
						if (FEncryptionAlgorithmSC == 31 || FEncryptionAlgorithmSC == 32)
							Nonce = NextServerCounterNonce();
						else
							Nonce = NextServerGcmNonce();

						// The associated data is the 4-byte packet length, Size minus 4, which is
						// sent unencrypted.
						SBUtils.__Global.SwapUInt32((uint)(Size - 4), ref AAD);
						FOutputCrypto.Nonce = Nonce;
						SBUtils.__Global.SetLength(ref OutBuf, 0);
						OutSize = 0;
						// This first call runs with an empty output buffer; OutBuf is then resized
						// to the OutSize it reports before the second call writes the real output.
						FOutputCrypto.EncryptAEAD(AAD, 0, (AAD != null) ? (((System.Array)(AAD)).Length) : (0), InBuffer, 4, Size - 4, ref OutBuf, 0, ref OutSize);
						SBUtils.__Global.SetLength(ref OutBuf, OutSize);

						FOutputCrypto.EncryptAEAD(AAD, 0, (AAD != null) ? (((System.Array)(AAD)).Length) : (0), InBuffer, 4, Size - 4, ref OutBuf, 0, ref OutSize);
						SBUtils.__Global.SetLength(ref Result, FOutputCrypto.TagSize);

						// EncryptAEAD's output is ciphertext followed by the tag. For example,
						// with a 16-byte tag and OutSize 48, 32 ciphertext bytes go to OutBuffer
						// after the length, and bytes 32–47 become Result.
						SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, 4, OutSize - FOutputCrypto.TagSize);
						SBUtils.__Global.SBMove(OutBuf, OutSize - FOutputCrypto.TagSize, Result, 0, FOutputCrypto.TagSize);
					}
					else
					{
						// For MAC IDs 19/20, the length stays in clear, only the rest is
						// encrypted, and the MAC is computed over the encrypted packet.
						if (FMacAlgorithmSC == 19 || FMacAlgorithmSC == 20)
						{
							OutSize = Size - 4;
							SBUtils.__Global.SetLength(ref OutBuf, OutSize);
							FOutputCrypto.EncryptUpdate(InBuffer, 4, Size - 4, ref OutBuf, 0, ref OutSize);
							SBUtils.__Global.SBMove(InBuffer, 0, OutBuffer, 0, 4);
							SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, 4, OutSize);
							Result = SSH2ComputeMAC(OutBuffer, OutSize + 4);
						}
						else
						{
							// For the other MAC IDs, the MAC is taken before encryption, and the
							// whole packet, length included, is encrypted.
							Result = SSH2ComputeMAC(FOutBuffer, Size);
							OutSize = Size;
							SBUtils.__Global.SetLength(ref OutBuf, Size);
							FOutputCrypto.EncryptUpdate(InBuffer, 0, Size, ref OutBuf, 0, ref OutSize);
							SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, 0, OutSize);
						}
					}
				}
				else
					Result = SSH2ComputeMAC(FOutBuffer, Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref OutBuf);
				SBUtils.__Global.ReleaseArray(ref Nonce);
				SBUtils.__Global.ReleaseArray(ref AAD);
			}

			return Result;
		}

		/// <summary>
		/// Decrypts Size bytes of InBuffer from InIndex into OutBuffer at OutIndex. It returns
		/// false only on a failed AEAD tag check or decryption error. A negative Size returns true
		/// without doing anything.
		/// </summary>
		protected internal bool SSH2DecryptPacket(byte[] InBuffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			bool Result = false;
			int OutSize = 0;
			byte[] OutBuf = null;
			byte[] Nonce = null;
			byte[] LenBuff1 = null;
			byte[] EncrData = null;
			byte[] tag = null;
			int LenBuff;
			
			Result = true;
			if (Size < 0)
				return Result;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				DoDebug("Executing SSH2DecryptPacket", 2);
			if (FEncryptionAlgorithmCS != 14 && FInputCrypto != null)
			{
				try
				{
					if (FEncryptionAlgorithmCS == 35 || FEncryptionAlgorithmCS == 36)
					{
						Nonce = GetClientSequenceNonce();

						// Under ChaCha20-Poly1305 the caller first passes the 4 length bytes
						// alone. They are decrypted with FInputCrypto1, and the still-encrypted
						// copy is stored as AAD for the later payload call.
						if (Size == 4)
						{
							if (FInputCrypto1 != null)
							{
								FInputCrypto1.Nonce = Nonce;
								SBUtils.__Global.SetLength(ref LenBuff1, 4);
								SBUtils.__Global.SBMove(InBuffer, InIndex, LenBuff1, 0, (LenBuff1 != null) ? (((System.Array)(LenBuff1)).Length) : (0));
								((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).AAD = LenBuff1;
								OutSize = Size;
								SBUtils.__Global.SetLength(ref OutBuf, Size);
								FInputCrypto1.DecryptUpdate(InBuffer, InIndex, Size, ref OutBuf, 0, ref OutSize);
								SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, OutIndex, OutSize);
							}
						}
						else
						{
							FInputCrypto.Nonce = Nonce;

							if (FEncryptionAlgorithmCS == 36)
								((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmOpenSSH;
							else
								((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;

							// The trailing digest-size bytes of the input are the tag and the rest
							// is ciphertext. For example, Size 80 with a 16-byte digest gives 64
							// bytes of ciphertext.
							LenBuff = Size - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS];
							SBUtils.__Global.SetLength(ref tag, 16);
							SBUtils.__Global.SetLength(ref EncrData, LenBuff);
							SBUtils.__Global.SBMove(InBuffer, InIndex, EncrData, 0, LenBuff);

							SBUtils.__Global.SBMove(InBuffer, InIndex + LenBuff, tag, 0, (tag != null) ? (((System.Array)(tag)).Length) : (0));
							((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).Tag = tag;
							OutSize = LenBuff;
							SBUtils.__Global.SetLength(ref OutBuf, LenBuff);

							try
							{
								FInputCrypto.DecryptUpdate(EncrData, 0, LenBuff, ref OutBuf, 0, ref OutSize);
								// The first plaintext byte is the padding length. It is stored in
								// FPaddingSize and dropped, so OutBuffer receives OutSize−1 bytes.
								FPaddingSize = OutBuf[0];
								SBUtils.__Global.SetLength(ref OutBuf, OutSize);
								SBUtils.__Global.SBMove(OutBuf, 1, OutBuffer, OutIndex, OutSize - 1);
								Result = true;
							}
							catch (Exception E)
							{
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHServer", "SBSSHServer", "TElSSHServer", "SSH2DecryptPacket", E);
								Result = false;
							}
						}
					}
					else if (FEncryptionAlgorithmCS == 31 || FEncryptionAlgorithmCS == 32 || FEncryptionAlgorithmCS == 33 || FEncryptionAlgorithmCS == 34)
					{
						// Inputs shorter than 16 bytes return at once without decrypting or
						// advancing the nonce.
						if (Size < 16)
							return Result;

						if (FEncryptionAlgorithmCS == 31 || FEncryptionAlgorithmCS == 32)
							Nonce = NextClientCounterNonce();
						else
							Nonce = NextClientGcmNonce();

						// The AAD is the 4-byte length, Size minus the tag size, which matches
						// what the sender authenticated.
						SBUtils.__Global.SwapUInt32((uint)(Size - FInputCrypto.TagSize), ref LenBuff1);
						FInputCrypto.Nonce = Nonce;
						SBUtils.__Global.SetLength(ref OutBuf, 0);
						OutSize = 0;
						FInputCrypto.DecryptAEAD(LenBuff1, 0, (LenBuff1 != null) ? (((System.Array)(LenBuff1)).Length) : (0), InBuffer, InIndex, Size, ref OutBuf, 0, ref OutSize);
						SBUtils.__Global.SetLength(ref OutBuf, OutSize);

						// The library reports a tag mismatch by an exception: it counts as a failed check.
						try { FInputCrypto.DecryptAEAD(LenBuff1, 0, (LenBuff1 != null) ? (((System.Array)(LenBuff1)).Length) : (0), InBuffer, InIndex, Size, ref OutBuf, 0, ref OutSize); }
						catch (Exception) { OutSize = -1; }

						// OutSize is −1 only when the catch above ran. Otherwise the padding byte
						// is split off as in the ChaCha20 path.
						if (OutSize >= 0)
						{
							FPaddingSize = OutBuf[0];
							SBUtils.__Global.SetLength(ref OutBuf, OutSize);
							SBUtils.__Global.SBMove(OutBuf, 1, OutBuffer, OutIndex, OutSize - 1);
						}
						else
						{
							Result = false;
						}
					}
					else
					{
						// The plain-cipher path decrypts exactly the given bytes, so callers can
						// decrypt a packet in pieces.
						OutSize = Size;
						SBUtils.__Global.SetLength(ref OutBuf, Size);
						FInputCrypto.DecryptUpdate(InBuffer, InIndex, Size, ref OutBuf, 0, ref OutSize);
						SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, OutIndex, OutSize);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref OutBuf);
					SBUtils.__Global.ReleaseArray(ref Nonce);
					SBUtils.__Global.ReleaseArray(ref LenBuff1);
				}
			}

			return Result;
		}

		/// <summary>
		/// Compresses InBuffer with the shared compression context FSSH2CompressionCtx, so packets
		/// must be compressed in send order.
		/// </summary>
		protected internal void SSH2CompressPacket(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			uint DstSize;
			byte[] DstBuffer = null;
			int SrcSize = 0;
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				DoDebug("Executing SSH2CompressPacket", 2);
			
			SrcSize = (InBuffer != null) ? (((System.Array)(InBuffer)).Length) : (0);
			// The output is allowed 255 bytes more than the input; for example, 100 input bytes
			// get a 355-byte buffer. Compress then sets DstSize to the bytes actually produced.
			DstSize = (uint)(255 + SrcSize);
			SBUtils.__Global.SetLength(ref DstBuffer, (int)(DstSize));

			try
			{
				SBZlib.__Global.Compress(ref FSSH2CompressionCtx, InBuffer, (uint)(SrcSize), ref DstBuffer, ref DstSize);
				SBUtils.__Global.SetLength(ref OutBuffer, (int)(DstSize));
				SBUtils.__Global.SBMove(DstBuffer, 0, OutBuffer, 0, (int)(DstSize));
				OutSize = (int)(DstSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref DstBuffer);
			}
		}

		/// <summary>
		/// Empties FDecompressionBuffer and runs the persistent decompression context, handing
		/// output to DecomprFunc.
		/// </summary>
		protected internal void SSH2DecompressPacket(byte[] InBuffer, int InSize)
		{
			SBUtils.__Global.SetLength(ref FDecompressionBuffer, 0);
			SBZlib.__Global.DecompressEx(ref FSSH2DecompressionCtx, InBuffer, (uint)(InSize), DecomprFunc, null);
		}

		/// <summary>
		/// Handles the client's DISCONNECT. The reason code is at offset 1. The reason string has
		/// its 4-byte length at offset 5. The language string follows after the reason and its own
		/// 4-byte length: a 10-byte reason puts the language length at 19.
		/// </summary>
		protected internal void SSH2ParseClientDisconnect(byte[] Buffer, int Size)
		{
			int I = 0;
			uint ReasonCode = 0;
			byte[] Reason = null;
			byte[] Lang = null;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseClientDisconnect", Buffer, 0, Size);
				DoDebug("Executing SSH2ParseClientDisconnect", 2);
			}
			
			try
			{
				try
				{
					ReasonCode = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
					Reason = SBSSHUtils.__Global.ReadBuffer(Buffer, 5, Size);
					Lang = SBSSHUtils.__Global.ReadBuffer(Buffer, 5 + ((Reason != null) ? (((System.Array)(Reason)).Length) : (0)) + 4, Size);
				}
				catch (Exception E)
				{
					// Exceptions the default handler claims are rethrown. Other parse failures
					// close the session as an invalid packet.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(6);
					CloseByError(2, "Invalid packet");
					return;
				}
				FClientCloseReason = DecodeString(Reason);
				// All open channels are closed with the error type before the translated reason is
				// reported and the connection is closed.
				for (I = 0; I <= FChannels.Count - 1; I++)
					((TElSSHServerTunnelConnection)(FChannels[I])).DoClose(SBSSHCommon.TSSHCloseType.ctError);
				DoError(TranslateDisconnectReasonCodeToErrorCode((int)(ReasonCode)));
				DoCloseConnection();
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Reason);
				SBUtils.__Global.ReleaseArray(ref Lang);
			}
		}

		protected internal void SSH2ParseClientDebug(byte[] Buffer, int Size)
		{
			int StrLen = 0;
			byte[] Str = null;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				DoDebug("Executing SSH2ParseClientDebug", 2);
			
			try
			{
				// The string length is read at offset 2, after the message type and the
				// always_display byte, and the text starts at 6.
				StrLen = (int)(SBSSHUtils.__Global.ReadLength(Buffer, 2, Size));
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(6);
				CloseByError(2, "Invalid packet");
				return;
			}

			// The string must fit in what follows the header; for example, Size 16 allows at most
			// 10 bytes.
			if (StrLen < 0 || Size - 6 < StrLen)
			{
				DoError(6);
				CloseByError(2, "Invalid packet");
				return;
			}

			SBUtils.__Global.SetLength(ref Str, StrLen);
			SBUtils.__Global.SBMove(Buffer, 6, Str, 0, StrLen);
			DoDataDebug(Str);
			SBUtils.__Global.ReleaseArray(ref Str);
		}

		protected internal void SSH2ParseUnrecognizedMessage(byte[] Buffer, int Size)
		{
			// Replies UNIMPLEMENTED with the client sequence number of the message just received.
			SSH2SendUnimplemented(FSSH2ClientSequenceNumber);
		}

		protected internal void SSH2ParseKexInit(byte[] Buffer, int Size)
		{
			int i;
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				DoDebug("Executing SSH2ParseKexInit", 2);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexInit", Buffer, 0, Size);

			// At least the type byte plus the 16-byte cookie is required.
			if (Size < 17)
			{
				DoError(6);
				CloseByError(2, "Invalid packet");
				return;
			}
			
			// The entire client KEXINIT is kept unchanged in the handshake parameters.
			SBUtils.__Global.SetLength(ref FHandshakeParams.ClientKexInit, Size);
			SBUtils.__Global.SBMove(Buffer, 0, FHandshakeParams.ClientKexInit, 0, Size);

			int StrIndex;
			SBStringList.TElStringList KexStrings = new SBStringList.TElStringList();
			try
			{
				SBUtils.__Global.SBMove(Buffer, 1, FClientCookie, 0, 16);
				StrIndex = 17;
				try
				{
					// Reads the ten name-lists in wire order; each step advances past the string
					// and its 4-byte length prefix.
					for (i = 0; i <= 9; i++)
					{
						KexStrings.Add(SBSSHUtils.__Global.ReadString(Buffer, StrIndex, Size));
						StrIndex = StrIndex + KexStrings[KexStrings.Count - 1].Length + 4;
					}
						
					// The byte after the lists is the first_kex_packet_follows flag. It sets
					// FIgnoreNextKexPacket only for the three client types checked here.
					if ((Buffer[StrIndex] == 1) && (IsTectiaClient() || IsWinFIOLClient() || IsDropbearClient()))
					{
						FIgnoreNextKexPacket = true;
					}
					else
						FIgnoreNextKexPacket = false;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(6);
					CloseByError(2, "Invalid packet");
					return;
				}
	
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexInit", "KexStrings: " + KexStrings.Text);

				// The handler sees the parsed lists before algorithm selection and before they are
				// freed in finally.
				if (FOnKexInitReceived != null)
					FOnKexInitReceived(this, KexStrings);
	
				FKexLines = KexStrings.Text;
				SSH2ChooseAlgorithms(KexStrings);
			}
			finally
			{
				object TempObj = KexStrings;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				KexStrings = (SBStringList.TElStringList)(TempObj);
			}
		
			FNegotiationInProgress = true;

			if (!FKexInitSent)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexInit", "KEXINIT not sent, optionally sending it");

				// If KEXINIT was not yet sent, the server sends its own unless FAfterSendKexInit
				// is set. In that case the flag is consumed and cleared.
				if (!FAfterSendKexInit)
				{
					SSH2SendKexInit();
				}
				else
					FAfterSendKexInit = false;
			}
						
			// Key exchange starts only after both KEXINIT messages are in place and algorithms
			// have been chosen.
			SSH2InitiateKeyExchange();
		}
	}
}
