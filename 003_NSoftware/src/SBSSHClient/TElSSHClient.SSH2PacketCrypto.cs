/*
 * Builds the per-packet cryptographic steps of the client's SSH2 transport: MAC computation and
 * checking, packet encryption and decryption, zlib compression and decompression, and installing
 * new keys. SSH2SetEncryptionKeys and SSH2SetDecryptionKeys must run first. They create
 * FOutputCrypto/FInputCrypto, plus FOutputCrypto1/FInputCrypto1 for ChaCha20-Poly1305, which
 * SSH2EncryptPacket and SSH2DecryptPacket then use. Each of those two methods picks one of three
 * paths from the negotiated cipher or MAC id: ChaCha20-Poly1305, AES-GCM, or a plain cipher with a
 * separate MAC. Plain-cipher paths call SSH2ComputeMAC, and received MACs are checked through
 * SSH2ValidateMAC against FSSH2ServerSequenceNumber.
 */
using System;
using System.Runtime.CompilerServices;
using SBSocket;
using SBSSHCommon;
using SBSSHConstants;
using SBSSHKeyStorage;

namespace SBSSHClient
{
	public partial class TElSSHClient : TElSSHClass
	{
		/// <summary>
		/// MAC algorithm ids compared against MacAlg, FMacAlgorithmCS and
		/// FSSH2Params.MacAlgorithmSC; a MacAlg value also indexes SSH2MacDigestSizes in
		/// SSH2ComputeMAC.
		/// </summary>
		private const int SSHMacNone = 4;
		private const int SSHMacAES128GCM = 10;
		private const int SSHMacAES256GCM = 11;
		private const int SSHMacChaCha20Poly1305 = 12;
		private const int SSHMacChaCha20Poly1305OpenSSH = 13;
		private const int SSHMacAES128CTRETM = 19;
		private const int SSHMacAES256CTRETM = 20;
		/// <summary>
		/// Cipher ids compared against FEncryptionAlgorithmCS and FEncryptionAlgorithmSC to choose
		/// the AEAD or plain-cipher path.
		/// </summary>
		private const int SSHCipherNone = 14;
		private const int SSHCipherAES128GCM = 31;
		private const int SSHCipherAES256GCM = 32;
		private const int SSHCipherAES128GCMOpenSSH = 33;
		private const int SSHCipherAES256GCMOpenSSH = 34;
		private const int SSHCipherChaCha20Poly1305 = 35;
		private const int SSHCipherChaCha20Poly1305OpenSSH = 36;

		/// <summary>
		/// Returns the MAC over the sequence number followed by Chunk1 and the optional Chunk2, cut
		/// to the digest size listed for MacAlg; an empty array means no MAC.
		/// </summary>
		protected internal byte[] SSH2ComputeMAC(byte[] Chunk1, int Size1, byte[] Chunk2, int Size2, int SeqNo, int MacAlg, byte[] MacKey)
		{
			byte[] result = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ComputeMAC", "(2)");
			}
			SBHashFunction.TElHashFunction Hasher;
			SBHashFunction.TElHMACKeyMaterial Key;
			object disposable;
			long LSeq;
			byte[] defaultResult;
			// The "none" MAC or a negative Size1 yields an empty array before any key or hasher is
			// created.
			if (MacAlg == SSHMacNone || Size1 < 0)
			{
				defaultResult = SBUtils.__Global.EmptyArray();
				return defaultResult;
			}
			// The HMAC key object is created first because the hasher reads it at construction and
			// the AEAD branch later sets its Nonce.
			Key = new SBHashFunction.TElHMACKeyMaterial(null);
			Key.Key = MacKey;
			try
			{
				// If the hasher cannot be built, DefaultExceptionHandler decides whether to
				// rethrow; otherwise an empty MAC is returned and the key object is freed here,
				// since the finally below is not reached.
				Hasher = new SBHashFunction.TElHashFunction(SSH2GetHMACAlgorithmConstant(MacAlg), Key, this.FCryptoProviderManager, null);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				defaultResult = SBUtils.__Global.EmptyArray();
				disposable = Key;
				SBUtils.__Global.FreeAndNil(ref disposable);
				return defaultResult;
			}
			try
			{
				//Calculate digest
				if ((MacAlg == SSHMacAES128GCM) || (MacAlg == SSHMacAES256GCM) || (MacAlg == SSHMacChaCha20Poly1305) || (MacAlg == SSHMacChaCha20Poly1305OpenSSH))
				{
					// gcm uses nonce, not hash function there
					LSeq = SeqNo;
					// AEAD ids feed the sequence number as an 8-byte big-endian nonce on the key
					// instead of hashing it; SeqNo 5 gives 00 00 00 00 00 00 00 05.
					SBUtils.__Global.SetLength(ref result, 8);
					result[0] = (byte)((LSeq >> 56) & 0xFF);
					result[1] = (byte)((LSeq >> 48) & 0xFF);
					result[2] = (byte)((LSeq >> 40) & 0xFF);
					result[3] = (byte)((LSeq >> 32) & 0xFF);
					result[4] = (byte)((LSeq >> 24) & 0xFF);
					result[5] = (byte)((LSeq >> 16) & 0xFF);
					result[6] = (byte)((LSeq >> 8) & 0xFF);
					result[7] = (byte)(LSeq & 0xFF);
					Key.Nonce = result;
				}
				else
				{
					// HMAC ids hash the sequence number as 4 big-endian bytes ahead of the packet,
					// as the SSH2 MAC input requires; SeqNo 258 gives 00 00 01 02.
					SBUtils.__Global.SetLength(ref result, 4);
					result[0] = (byte)((SeqNo >> 24) & 0xff);
					result[1] = (byte)((SeqNo >> 16) & 0xff);
					result[2] = (byte)((SeqNo >> 8) & 0xff);
					result[3] = (byte)(SeqNo & 0xff);
					Hasher.Update(result, 0, 4);
				} //else -> gcm
				Hasher.Update(Chunk1, 0, Size1);
				// Chunk2 is optional; a size of zero or less skips it.
				if (Size2 > 0)
				{
					Hasher.Update(Chunk2, 0, Size2);
				} //if
				// The digest is cloned before the finally frees the hasher, then truncated to the
				// listed size; a 32-byte digest with a table entry of 16 keeps its first 16 bytes.
				result = SBUtils.__Global.CloneArray(Hasher.Finish());
				SBUtils.__Global.SetLength(ref result, SBSSHConstants.__Global.SSH2MacDigestSizes[MacAlg]);
			}
			finally
			{
				disposable = Hasher;
				SBUtils.__Global.FreeAndNil(ref disposable);
				disposable = Key;
				SBUtils.__Global.FreeAndNil(ref disposable);
			} //finally

			return result;
		}

		/// <summary>
		/// Recomputes the server-to-client MAC over the two chunks with the current server sequence
		/// number and compares it with OrigDigest; true means a match or no MAC in use.
		/// </summary>
		protected internal bool SSH2ValidateMAC(byte[] Chunk1, int Size1, byte[] Chunk2, int Size2, byte[] OrigDigest)
		{
			byte[] Hash;
			bool result;
			// Negative sizes fail at once, before any logging or hashing.
			if (Size1 < 0 || Size2 < 0)
			{
				result = false;
				return result;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", "");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", "Chunk1: ");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", Chunk1, 0, Size1);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", "Chunk2: ");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", Chunk2, 0, Size2);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", "Mac key: ");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", FSSH2Params.MacKeySC, 0, (FSSH2Params.MacKeySC != null) ? FSSH2Params.MacKeySC.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", nameof(TElSSHClient), "SSH2ValidateMAC", "Sequence number: " + SBStrUtils.__Global.IntToStr(FSSH2ServerSequenceNumber));
			} //if
			// With no MAC negotiated every packet is accepted.
			if (FSSH2Params.MacAlgorithmSC == SSHMacNone)
			{
				result = true;
				return result;
			} //if
			// The sequence number is narrowed to int; SSH2ComputeMAC only uses its low 32 bits in
			// the HMAC case.
			Hash = SSH2ComputeMAC(Chunk1, Size1, Chunk2, Size2, (int)(FSSH2ServerSequenceNumber), FSSH2Params.MacAlgorithmSC, FSSH2Params.MacKeySC);

			// CompareHashes gets explicit lengths so a null array compares as zero length, and an
			// empty computed MAC only matches an empty OrigDigest.
			if (SBUtils.__Global.CompareHashes(Hash, 0, ((Hash != null) ? Hash.Length : 0), OrigDigest, 0, ((OrigDigest != null) ? OrigDigest.Length : 0)))
			{
				result = true;
			}
			else
			{
				result = false;
			} //if

			// The computed MAC is released before returning whichever way the comparison went.
			SBUtils.__Global.ReleaseArray(ref Hash);
			return result;
		}

		/// <summary>Encrypts SSH2 packet.</summary>
		/// <remarks>	<para>The SSH2 packet consist of: uint32 <c>packet_length</c>(=Size - 4), byte <c>padding_length</c>,</para>
		/// 	<para>byte[padding_length] <c>padding</c> (random)</para>
		/// 	<para>byte[packet_length - padding_length - 1] <c>payload</c></para>
		/// 	<para>
		/// <c>packet_length</c> and <c>padding_length</c> are not encrypted</para>
		/// </remarks>
		/// <param name="InBuffer">Input buffer: buffer with SSH packet to encrypt.</param>
		/// <param name="OutBuffer">Output buffer: buffer size must be at least size of source packet.</param>
		/// <returns>MAC value of the package</returns>
		protected internal byte[] SSH2EncryptPacket(byte[] InBuffer, ref byte[] OutBuffer, int Size)
		{
			// Returns the MAC or AEAD tag to send after the packet, writing ciphertext into
			// OutBuffer; with no cipher set up, OutBuffer is left untouched and only the MAC over
			// InBuffer is returned.
			byte[] result = null;
			int ds;

			int i;
			byte[] iv = null;
			byte[] tag = null;
			byte[] aeadOut = null;
			byte[] aad = null;

			byte[] packetSize = null;
			// Both a non-none cipher id and a built FOutputCrypto are needed; otherwise the packet
			// goes out in clear with a MAC.
			if (FEncryptionAlgorithmCS != SSHCipherNone && FOutputCrypto != null)
			{
				try
				{
					if ((FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305) || (FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305OpenSSH))
					{

						// The value from imu() is used as the nonce for both ChaCha20 objects, so
						// the length and the body are keyed to the same packet.
						iv = imu();
						// Without the length cipher no output is written and null is returned as
						// the tag.
						if (FOutputCrypto1 == null)
							return result;
						// The length field (Size - 4) is encrypted alone with FOutputCrypto1 into
						// aad; for Size 36 the value 32 is encrypted.
						SBUtils.__Global.SwapUInt32((uint)(Size - 4), ref packetSize);
						FOutputCrypto1.Nonce = iv;
						ds = 4;
						SBUtils.__Global.SetLength(ref aad, 4);
						FOutputCrypto1.EncryptUpdate(packetSize, 0, 4, ref aad, 0, ref ds);

						// The encrypted length becomes the AAD, so the Poly1305 tag also covers
						// the length header.
						FOutputCrypto.Nonce = iv;
						//setting AAD
						if (FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305OpenSSH)
							((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmOpenSSH;
						else
							((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;

						((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).AAD = aad;
						// The body after the 4-byte length is encrypted into FTmpBuffer, which
						// only grows and is reused across packets.
						ds = Size - 4;
						if ((FTmpBuffer?.Length ?? 0) < ds)
							SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FTmpBuffer, ds, FUseArrayManager);
						FOutputCrypto.EncryptUpdate(InBuffer, 4, Size - 4, ref FTmpBuffer, 0, ref ds);
						// Output layout: encrypted length at bytes 0..3, then the encrypted body
						// from byte 4.
						SBUtils.__Global.SBMove(aad, 0, OutBuffer, 0, 4);
						SBUtils.__Global.SBMove(FTmpBuffer, 0, OutBuffer, 4, ds);
						// Only the first TagSize bytes of the cipher's tag are returned as the
						// packet MAC.
						SBUtils.__Global.SetLength(ref result, FOutputCrypto.TagSize);
						SBUtils.__Global.SetLength(ref tag, 16);
						tag = ((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FOutputCrypto)).Tag;
						for (i = 0; i <= FOutputCrypto.TagSize - 1; ++i)
						{
							result[i] = tag[i];
						}
					} //chacha
					else if ((FEncryptionAlgorithmCS == SSHCipherAES128GCM) || (FEncryptionAlgorithmCS == SSHCipherAES256GCM) || (FEncryptionAlgorithmCS == SSHCipherAES128GCMOpenSSH) || (FEncryptionAlgorithmCS == SSHCipherAES256GCMOpenSSH))
					{
						// openssh's gcm differs
						if ((FEncryptionAlgorithmCS == SSHCipherAES128GCM) || (FEncryptionAlgorithmCS == SSHCipherAES256GCM))
						{
							// Standard and OpenSSH GCM ids take their nonce from different
							// helpers, imt() or ims().
							iv = imt();
						}
						else
						{
							iv = ims();
						}
						// The plain length Size - 4 is the AAD, so it is authenticated but not
						// encrypted.
						SBUtils.__Global.SwapUInt32((uint)(Size - 4), ref aad);
						FOutputCrypto.Nonce = iv;
						// First EncryptAEAD call with an empty output and ds 0 only learns the
						// needed size in ds; the second call does the encryption into a large
						// enough FTmpBuffer.
						SBUtils.__Global.SetLength(ref aeadOut, 0);
						ds = 0;
						//use aad to pass packet length (header)
						FOutputCrypto.EncryptAEAD(aad, 0, ((aad != null) ? aad.Length : 0), InBuffer, 4, Size - 4, ref aeadOut, 0, ref ds);
						if ((FTmpBuffer?.Length ?? 0) < ds)
							SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FTmpBuffer, ds, FUseArrayManager);
						FOutputCrypto.EncryptAEAD(aad, 0, ((aad != null) ? aad.Length : 0), InBuffer, 4, Size - 4, ref FTmpBuffer, 0, ref ds);
						SBUtils.__Global.SetLength(ref result, FOutputCrypto.TagSize);
						// EncryptAEAD output is ciphertext followed by the tag; the ciphertext
						// goes to OutBuffer from byte 4 and the last TagSize bytes become the
						// result.
						SBUtils.__Global.SBMove(FTmpBuffer, 0, OutBuffer, 4, ds - FOutputCrypto.TagSize);
						SBUtils.__Global.SBMove(FTmpBuffer, ds - FOutputCrypto.TagSize, result, 0, FOutputCrypto.TagSize);
					} //gcm
					else if ((FMacAlgorithmCS == SSHMacAES128CTRETM) || (FMacAlgorithmCS == SSHMacAES256CTRETM))
					{
						// Encrypt-then-MAC: only the body after the length is encrypted.
						ds = Size - 4;
						if ((FTmpBuffer?.Length ?? 0) < ds)
							SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FTmpBuffer, ds, FUseArrayManager);
						FOutputCrypto.EncryptUpdate(InBuffer, 4, Size - 4, ref FTmpBuffer, 0, ref ds);
						// The 4-byte length is copied unencrypted, and the MAC is then taken over
						// the length plus ciphertext (ds + 4 bytes) in OutBuffer.
						SBUtils.__Global.SBMove(InBuffer, 0, OutBuffer, 0, 4);
						SBUtils.__Global.SBMove(FTmpBuffer, 0, OutBuffer, 4, ds);
						result = SSH2ComputeMAC(OutBuffer, ds + 4, true);
					}
					else
					{
						// Plain MAC mode: the MAC covers the whole plaintext packet, and then
						// every Size bytes, length included, are encrypted.
						result = SSH2ComputeMAC(InBuffer, Size, true);
						ds = Size;
						if ((FTmpBuffer?.Length ?? 0) < Size)
							SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FTmpBuffer, Size, FUseArrayManager);
						FOutputCrypto.EncryptUpdate(InBuffer, 0, Size, ref FTmpBuffer, 0, ref ds);
						SBUtils.__Global.SBMove(FTmpBuffer, 0, OutBuffer, 0, ds);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref iv);
					SBUtils.__Global.ReleaseArray(ref aad);
				} //finally
			}
			else
			{
				result = SSH2ComputeMAC(InBuffer, Size, true);
			}
			return result;
		}

		/// <summary>Decrypts first block of SSH2 packet</summary>
		/// <param name="InBuffer">Input buffer with encrypted packet</param>
		/// <param name="OutBuffer">Buffer to store decrypted packet. This buffer must have size no smaller than InBuffer block size.</param>
		/// <param name="Size">Size of data passed to InBuffer</param>
		protected internal bool SSH2DecryptPacket(byte[] InBuffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			// Decrypts one received piece into OutBuffer, returning false when the cipher reports
			// failure; with no cipher set up it writes nothing and returns true.
			bool result = true;
			int ds;
			byte[] iv = null;
			byte[] pktsize = null;
			byte[] tmp = null;
			byte[] chunk = null;
			byte[] tag = null;
			int digestSize;
			try
			{
				try
				{
					// Outer try turns any exception into a logged false result; the inner finally
					// releases the temporary arrays on every path.
					if (FEncryptionAlgorithmSC != SSHCipherNone && FInputCrypto != null)
					{
						if (!((FEncryptionAlgorithmSC != SSHCipherChaCha20Poly1305) && (FEncryptionAlgorithmSC != SSHCipherChaCha20Poly1305OpenSSH)))
						{
							// imx() supplies the nonce for both ChaCha20 objects for this packet.
							iv = imx();
							// A call with Size 4 carries only the encrypted length header; later
							// calls carry the rest of the packet plus the tag.
							if (Size == 4) // only packet length
							{
								if (FInputCrypto1 == null)
									return result;
								FInputCrypto1.Nonce = iv;
								SBUtils.__Global.SetLength(ref pktsize, 4);
								// The still-encrypted length bytes are kept as AAD on FInputCrypto
								// so the later tag check covers them.
								SBUtils.__Global.SBMove(InBuffer, 0, pktsize, 0, ((pktsize != null) ? pktsize.Length : 0));
								((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).AAD = pktsize;
								ds = Size;
								SBUtils.__Global.SetLength(ref tmp, Size);
								// The length is decrypted with the separate FInputCrypto1 and
								// written plain to OutBuffer.
								FInputCrypto1.DecryptUpdate(InBuffer, 0, Size, ref tmp, 0, ref ds);
								SBUtils.__Global.SBMove(tmp, 0, OutBuffer, 0, ds);
							}
							else
							{
								// Body call: the same nonce is set on the AEAD object, whose AAD
								// was stored by the earlier 4-byte call.
								FInputCrypto.Nonce = iv;

								if (FEncryptionAlgorithmSC == SSHCipherChaCha20Poly1305OpenSSH)
									((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmOpenSSH;
								else
									((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;

								// The last digestSize bytes of InBuffer are the tag; for Size 100
								// and a table entry of 16, 84 bytes are ciphertext.
								digestSize = SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmSC];
								ds = Size - digestSize;
								SBUtils.__Global.SetLength(ref tag, 16);
								SBUtils.__Global.SetLength(ref chunk, ds);
								SBUtils.__Global.SBMove(InBuffer, 0, chunk, 0, ((chunk != null) ? chunk.Length : 0)); //first chunk without the AEAD tag
								// 16 tag bytes are taken right after the ciphertext and handed to
								// the cipher for checking.
								SBUtils.__Global.SBMove(InBuffer, ds, tag, 0, ((tag != null) ? tag.Length : 0));
								((SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)(FInputCrypto)).Tag = tag;
								SBUtils.__Global.SetLength(ref tmp, ds);
								try
								{
									FInputCrypto.DecryptUpdate(chunk, 0, ds, ref tmp, 0, ref ds);
									// The first decrypted byte is padding_length, kept in
									// FPaddingSize; the rest go to OutBuffer from index 0.
									FPaddingSize = tmp[0];

									SBUtils.__Global.SetLength(ref tmp, ds);
									SBUtils.__Global.SBMove(tmp, 1, OutBuffer, 0, ds - 1);
									result = true;
								}
								catch (Exception e)
								{
									// An exception from DecryptUpdate is logged and reported as
									// false.
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
										SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSSHClient", nameof(TElSSHClient), "SSH2DecryptPacket", e);
									result = false;
								}
							}
						}
						else if ((FEncryptionAlgorithmSC == SSHCipherAES128GCM) ||
								(FEncryptionAlgorithmSC == SSHCipherAES256GCM) ||
							 (FEncryptionAlgorithmSC == SSHCipherAES128GCMOpenSSH) ||
										(FEncryptionAlgorithmSC == SSHCipherAES256GCMOpenSSH))
						{
							// Input shorter than 16 bytes cannot hold a tag; it returns with
							// nothing written.
							if (Size < 16) return result; // no space for tag
							if ((FEncryptionAlgorithmSC == SSHCipherAES128GCM) ||
							(FEncryptionAlgorithmSC == SSHCipherAES256GCM))
							{
								iv = imw();
							}
							else
							{
								iv = imv();
							}
							// The AAD is the ciphertext length Size - TagSize; with Size 48 and
							// TagSize 16 the value is 32.
							SBUtils.__Global.SwapUInt32((uint)(Size - FInputCrypto.TagSize), ref pktsize);
							FInputCrypto.Nonce = iv;
							// First DecryptAEAD call with empty tmp and ds 0 only reports the
							// needed size; the second does the decryption.
							SBUtils.__Global.SetLength(ref tmp, 0);
							ds = 0;
							FInputCrypto.DecryptAEAD(pktsize, 0, ((pktsize != null) ? pktsize.Length : 0), InBuffer, 0, Size, ref tmp, 0, ref ds);
							SBUtils.__Global.SetLength(ref tmp, ds);
							FInputCrypto.DecryptAEAD(pktsize, 0, ((pktsize != null) ? pktsize.Length : 0), InBuffer, 0, Size, ref tmp, 0, ref ds);
							// A negative ds from the second call marks failure.
							if (ds >= 0)
							{
								FPaddingSize = tmp[0];
								SBUtils.__Global.SetLength(ref tmp, ds);
								SBUtils.__Global.SBMove(tmp, 1, OutBuffer, 0, ds - 1);
							}
							else
							{
								result = false;
							}
						}
						else
						{
							// Plain cipher: all Size bytes, length included, are decrypted
							// straight into OutBuffer.
							ds = Size;
							SBUtils.__Global.SetLength(ref tmp, Size);
							FInputCrypto.DecryptUpdate(InBuffer, 0, Size, ref tmp, 0, ref ds);
							SBUtils.__Global.SBMove(tmp, 0, OutBuffer, 0, ds);
						}
					} //encryption
				} //try
				finally
				{
					SBUtils.__Global.ReleaseArray(ref iv);
					SBUtils.__Global.ReleaseArray(ref pktsize);
					SBUtils.__Global.ReleaseArray(ref tmp);
				} //finally
			}
			catch (Exception e)
			{
				// Any uncaught exception from the steps above is logged and turned into false.
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSSHClient", nameof(TElSSHClient), "SSH2DecryptPacket: general exception", e);
				result = false;
			}
			return result;
		}
		/// <summary>Compresses SSH2 packet using ZLIB method</summary>
		/// <param name="InBuffer">Input buffer</param>
		/// <param name="OutBuffer">Output buffer</param>
		/// <param name="OutSize">Output size</param>
		protected internal void SSH2CompressPacket(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			// Compresses the whole InBuffer with the shared FSSH2CompressionCtx, replacing
			// OutBuffer and reporting its length in OutSize.
			uint ChunkLength;
			byte[] Chunk = null;

			// The work buffer is input length plus 255 bytes; 1000 input bytes give 1255.
			ChunkLength = (uint)(255 + (InBuffer?.Length ?? 0)); // memory reserve
			SBUtils.__Global.SetLength(ref Chunk, (int)ChunkLength);
			try
			{
				// Compress receives ChunkLength as the capacity and writes back the compressed
				// length through it; the context field is passed by ref, so its state is kept for
				// the next packet.
				SBZlib.__Global.Compress(ref FSSH2CompressionCtx, InBuffer, (uint)((InBuffer != null) ? InBuffer.Length : 0), ref Chunk, ref ChunkLength);
				SBUtils.__Global.SetLength(ref OutBuffer, (int)ChunkLength);
				SBUtils.__Global.SBMove(Chunk, 0, OutBuffer, 0, (int)ChunkLength);
				OutSize = (int)ChunkLength;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Chunk);
			} //finally
		}
		/// <summary>Decompresses SSH packet using ZLIB method</summary>
		/// <param name="InBuffer">Input buffer</param>
		/// <param name="InSize">Input size</param>
		protected internal void SSH2DecompressPacket(byte[] InBuffer, int InSize)
		{
			// FDecompressionBuffer is emptied first, so data left from the previous packet does
			// not remain in it; output is delivered through the DecomprFunc callback.
			SBUtils.__Global.SetLength(ref FDecompressionBuffer, 0);
			SBZlib.__Global.DecompressEx(ref FSSH2DecompressionCtx, InBuffer, (uint)InSize, DecomprFunc, null);
		}
		/// <summary>Initializes keys and IVs for encryption.</summary>
		/// <param name="Key">Encryption key</param>
		/// <param name="IV">Initial vector for encryption</param>
		protected internal void SSH2SetEncryptionKeys(byte[] Key, byte[] IV)
		{
			// Replaces the client-to-server key material and cipher objects for the new keys;
			// FEncryptionAlgorithmCS must already hold the negotiated cipher because every branch
			// tests it.
			byte[] keyLeft = null;
			byte[] keyRight = null;
			int length;
			object disposable;
			// Earlier key material is freed before new material is built.
			if (FOutputKeyMaterial != null)
			{
				disposable = FOutputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref disposable);
			}

			FOutputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);

			// ChaCha20-Poly1305 needs a second key object for the length cipher.
			if ((FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305) || (FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305OpenSSH))
			{
				if (FOutputKeyMaterial1 != null)
				{
					disposable = FOutputKeyMaterial1;
					SBUtils.__Global.FreeAndNil(ref disposable);
				}

				FOutputKeyMaterial1 = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				// The key is split in halves: first half to the main AEAD cipher, second half to
				// the length cipher; a 64-byte key gives two 32-byte halves, and an odd length
				// drops the last byte.
				length = (Key?.Length ?? 0) / 2;
				SBUtils.__Global.SetLength(ref keyRight, length);
				SBUtils.__Global.SetLength(ref keyLeft, length);
				if (length > 0)
				{
					SBUtils.__Global.SBMove(Key, 0, keyLeft, 0, length);
					SBUtils.__Global.SBMove(Key, length, keyRight, 0, length);
				}
				FOutputKeyMaterial1.Key = keyRight;
				FOutputKeyMaterial.Key = keyLeft;
			}
			else
			{
				FOutputKeyMaterial.Key = SBStrUtils.__Global.SBCopy(Key);
			}

			// for chacha nonce is actually iv + counter
			if ((FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305) ||
				(FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305OpenSSH) ||
				(FEncryptionAlgorithmCS == SSHCipherAES128GCM) ||
				(FEncryptionAlgorithmCS == SSHCipherAES256GCM) ||
				(FEncryptionAlgorithmCS == SSHCipherAES128GCMOpenSSH) ||
				(FEncryptionAlgorithmCS == SSHCipherAES256GCMOpenSSH)
			)
			{
				// AEAD ciphers keep the IV in FClientIV with both counters zeroed and
				// FClientCounterSet false instead of putting it on the key material.
				FClientIV = SBUtils.__Global.CloneArray(IV);
				FClientCounterLow = 0;
				FClientCounterHigh = 0;
				FClientCounterSet = false;
			}
			else
			{
				// Plain ciphers take the IV directly on the key material.
				FOutputKeyMaterial.IV = SBStrUtils.__Global.SBCopy(IV);
			}

			if (FOutputCrypto != null)
			{
				disposable = FOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref disposable);
			}
			// The cipher object is built from FSSH2Params.EncryptionAlgorithmCS, so it must name
			// the same cipher as FEncryptionAlgorithmCS used above; a null result leaves
			// FOutputCrypto null and SSH2EncryptPacket falls back to MAC only.
			FOutputCrypto = SSH2GetSymmetricCrypto(FSSH2Params.EncryptionAlgorithmCS);
			if (FOutputCrypto != null)
			{
				FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
				FOutputCrypto.InitializeEncryption();
			}
			// The length cipher is rebuilt only for ChaCha20 ids and is keyed with the second key
			// half.
			if ((FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305) || (FEncryptionAlgorithmCS == SSHCipherChaCha20Poly1305OpenSSH))
			{
				if (FOutputCrypto1 != null)
				{
					disposable = FOutputCrypto1;
					SBUtils.__Global.FreeAndNil(ref disposable);
				}
				FOutputCrypto1 = SSH2GetChaCha20SymmetricCrypto();
				if (FOutputCrypto1 != null)
				{
					FOutputCrypto1.KeyMaterial = FOutputKeyMaterial1;
					FOutputCrypto1.InitializeEncryption();
				}
			}
		}
		/// <summary>Initializes keys and IVs for decryption.</summary>
		/// <param name="Key">Decryption key</param>
		/// <param name="IV">Initial vector for decryption</param>
		protected internal void SSH2SetDecryptionKeys(byte[] Key, byte[] IV)
		{
			// Mirror of SSH2SetEncryptionKeys for the server-to-client direction, filling
			// FInputKeyMaterial, FInputCrypto and, for ChaCha20, FInputCrypto1.
			byte[] keyLeft = null;
			byte[] keyRight = null;
			int length;
			object disposable;
			if (FInputKeyMaterial != null)
			{
				disposable = FInputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref disposable);
			}

			FInputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);

			// Same split as in SSH2SetEncryptionKeys: first half to FInputCrypto, second half to
			// the length cipher FInputCrypto1.
			if ((FEncryptionAlgorithmSC == SSHCipherChaCha20Poly1305) || (FEncryptionAlgorithmSC == SSHCipherChaCha20Poly1305OpenSSH))
			{
				if (FInputKeyMaterial1 != null)
				{
					disposable = FInputKeyMaterial1;
					SBUtils.__Global.FreeAndNil(ref disposable);
				}

				FInputKeyMaterial1 = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);

				length = (Key?.Length ?? 0) / 2;
				SBUtils.__Global.SetLength(ref keyLeft, length);
				SBUtils.__Global.SetLength(ref keyRight, length);

				if (length > 0)
				{
					SBUtils.__Global.SBMove(Key, 0, keyLeft, 0, length);
					SBUtils.__Global.SBMove(Key, length, keyRight, 0, length);
				}
				FInputKeyMaterial1.Key = keyRight;
				FInputKeyMaterial.Key = keyLeft;
			}
			else
			{
				FInputKeyMaterial.Key = Key;
			}

			if (FEncryptionAlgorithmSC == SSHCipherAES128GCM ||
				FEncryptionAlgorithmSC == SSHCipherAES256GCM ||
				FEncryptionAlgorithmSC == SSHCipherAES128GCMOpenSSH ||
				FEncryptionAlgorithmSC == SSHCipherAES256GCMOpenSSH ||
				FEncryptionAlgorithmSC == SSHCipherChaCha20Poly1305 ||
				FEncryptionAlgorithmSC == SSHCipherChaCha20Poly1305OpenSSH
			)
			{
				// AEAD ciphers store the IV in FServerIV and reset the server counters and
				// FServerCounterSet.
				FServerIV = SBUtils.__Global.CloneArray(IV);
				FServerCounterLow = 0;
				FServerCounterHigh = 0;
				FServerCounterSet = false;
			}
			else
			{
				// Plain ciphers take the IV on the key material.
				FInputKeyMaterial.IV = IV;
			}

			if (FInputCrypto != null)
			{
				disposable = FInputCrypto;
				SBUtils.__Global.FreeAndNil(ref disposable);
			}
			// Built from FSSH2Params.EncryptionAlgorithmSC and set up for decryption; a null
			// result makes SSH2DecryptPacket skip decryption.
			FInputCrypto = SSH2GetSymmetricCrypto(FSSH2Params.EncryptionAlgorithmSC);
			if (FInputCrypto != null)
			{
				FInputCrypto.KeyMaterial = FInputKeyMaterial;
				FInputCrypto.InitializeDecryption();
			}
			// The separate length decryptor exists only for ChaCha20 ids.
			if ((FEncryptionAlgorithmSC == SSHCipherChaCha20Poly1305) || (FEncryptionAlgorithmSC == SSHCipherChaCha20Poly1305OpenSSH))
			{
				if (FInputCrypto1 != null)
				{
					disposable = FInputCrypto1;
					SBUtils.__Global.FreeAndNil(ref disposable);
				}
				FInputCrypto1 = SSH2GetChaCha20SymmetricCrypto();
				if (FInputCrypto1 != null)
				{
					FInputCrypto1.KeyMaterial = FInputKeyMaterial1;
					FInputCrypto1.InitializeDecryption();
				}
			}
		}
	}
}
