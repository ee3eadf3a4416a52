/*
 * Handles the client's SSH2 key-exchange init message on the server side, in two variants:
 * elliptic-curve Diffie-Hellman and Curve25519. Each method picks the host key for the negotiated
 * PublicKeyAlgorithm and reads the client's public value from the packet. It then runs the
 * server-side generate and power steps, which must fill the ECDH or C25519 parameter fields that
 * the hashing reads afterwards. The hash covers the handshake fields kept in FHandshakeParams. The
 * result sets the session ID on the first exchange, is passed to key derivation, and is signed
 * with the host key before the reply is sent. Each failing stage reports an error code and closes
 * the connection with a matching disconnect reason, unless the default exception handler asks for
 * the exception to be rethrown.
 */
using System;

using SBConstants;
using SBStrUtils;
using SBUtils;
using SBTypes;
using SBSSHConstants;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBCryptoProvDSAUtils;

namespace SBSSHServer
{
	public partial class TElSSHServer : TElSSHClass
	{
		/// <summary>
		/// Processes the ECDH init packet. Buffer holds the packet, and the client point is read
		/// from offset 1. Size bounds the read. Every exit path, including the early returns, runs
		/// the outer finally block, which releases the working buffers.
		/// </summary>
		protected internal void SSH2ParseKexECDHInit(byte[] Buffer, int Size)
		{
			// The digest identifiers are passed to TElHashFunction as they are and compared
			// against i later. The error and disconnect codes go to DoError and CloseByError.
			const int DigestSHA256 = 28932;
			const int DigestSHA384 = 28933;
			const int DigestSHA512 = 28934;
			const int ErrorKexFailed = 103;
			const int ErrorMalformedPacket = 6;
			const int DisconnectProtocolError = 2;
			const int DisconnectKexFailed = 3;

			// Q_C holds the client's encoded point exactly as received, and it is that form that
			// gets hashed. Q_X and Q_Y are its two coordinate halves, and they are what gets
			// passed to the power step.
			byte[] Q_C = null, Q_X = null, Q_Y = null;
			byte[] dtmpstr = null;

			int n, i, d, len;
			SBHashFunction.TElHashFunction Hash;
			byte[] HashValue;
			TMessageDigest256 DigestValue256 = new TMessageDigest256();
			TMessageDigest384 DigestValue384 = new TMessageDigest384();
			TMessageDigest512 DigestValue512 = new TMessageDigest512();
			byte[] KeyBlob = null, KeyBlob2 = null, S = null, Signature = null;
			TElSSHKey CurrentKey = null;
			int KeyIdx;
			// The debug dump of the raw packet runs only when a dumper exists and its level is not
			// ddlNone.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				DoDebug("Executing SSH2ParseKexECDHInit", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexECDHInit", Buffer, 0, Size);
			}

			// Without key storage there is no host key to sign with, so the exchange fails before
			// the packet is parsed.
			if (KeyStorage == null)
			{
				DoError(ErrorKexFailed);
				CloseByError(DisconnectKexFailed, "Key exchange failed");
				return;
			}

			try
			{
				// If no key matches, or the index is out of range, an exception lands in the catch
				// below and is reported as a key-exchange failure.
				KeyIdx = FindKeyByAlgorithm(PublicKeyAlgorithm);
				CurrentKey = KeyStorage[KeyIdx];
			}
			catch (Exception E)
			{
				// When DefaultExceptionHandler returns true the exception propagates to the
				// caller, and the error is neither reported nor the connection closed here.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(ErrorKexFailed);
				CloseByError(DisconnectKexFailed, "Key exchange failed");
				return;
			}
			try
			{
				try
				{
					// If Q_C comes back empty, Q_C[0] throws an index exception. That exception is
					// caught below and treated as a malformed packet, just like a point whose
					// first byte is not 0x04.
					Q_C = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
					if (Q_C[0] != 0x04 /* UNCOMPRESSED */)
						throw new EElSSHError("Unsupported key type");
					len = Q_C != null ? Q_C.Length : 0;
					// The point is one prefix byte followed by two halves of equal length. For
					// example, a 65-byte point gives n = 32, so X is taken from bytes 1 to 32 and
					// Y from bytes 33 to 64. Any odd trailing byte is dropped by the shift.
					n = (len - 1) >> 1;
					SBUtils.__Global.SetLength(ref Q_X, n);
					SBUtils.__Global.SetLength(ref Q_Y, n);
					SBUtils.__Global.SBMove(Q_C, 1, Q_X, 0, n);
					SBUtils.__Global.SBMove(Q_C, 1 + n, Q_Y, 0, n);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(ErrorMalformedPacket);
					CloseByError(DisconnectProtocolError, "Invalid packet");
					return;
				}

				KeyBlob = GetKeyBlob(CurrentKey);

				try
				{
					// If the host key blob fails to parse as an SSH string, the connection is
					// closed as an invalid packet.
					KeyBlob2 = SBSSHUtils.__Global.ReadBuffer(KeyBlob, 0, KeyBlob != null ? KeyBlob.Length : 0);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(ErrorMalformedPacket);
					CloseByError(DisconnectProtocolError, "Invalid packet");
					return;
				}

				// The server's ephemeral key must be generated before the power step, and both
				// must run before hashing. The hash reads FECDHParams.Q and FECDHParams.K, which
				// these calls are expected to set.
				SSH2KexECDHGroupGenerate();

				SSH2KexECDHPower(Q_X, Q_Y);

				try
				{
					// The algorithm number chooses both the digest i and its output length d in
					// bytes. Any number not listed falls back to SHA-256 with d = 32, so a new
					// curve needs its case added here.
					switch (FSSH2Params.KexAlgorithm)
					{
						case 7:
						case 14:
							i = DigestSHA384;
							d = 48;
							break;
						case 8:
						case 15:
						case 16:
						case 17:
							i = DigestSHA512;
							d = 64;
							break;
						default:
							i = DigestSHA256;
							d = 32;
							break;
					}

					// The hash object is freed in the inner finally even when an Update call
					// throws.
					Hash = new SBHashFunction.TElHashFunction(i, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						// Each field is fed as a 4-byte length from GetBytes32 followed by its
						// bytes. A null field is hashed as a zero length with no data. The order
						// of the fields must match the order the client hashes them in, or the
						// signature will not verify.
						len = FHandshakeParams.ClientVersionString != null ? FHandshakeParams.ClientVersionString.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ClientVersionString, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = FHandshakeParams.ServerVersionString != null ? FHandshakeParams.ServerVersionString.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ServerVersionString, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = FHandshakeParams.ClientKexInit != null ? FHandshakeParams.ClientKexInit.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ClientKexInit, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);
						
						len = FHandshakeParams.ServerKexInit != null ? FHandshakeParams.ServerKexInit.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ServerKexInit, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = KeyBlob != null ? KeyBlob.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(KeyBlob, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						// The client point goes in first, then the server point. Each is hashed in
						// full, including the prefix byte.
						len = Q_C != null ? Q_C.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(Q_C, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = FECDHParams.Q != null ? FECDHParams.Q.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FECDHParams.Q, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						// K is encoded as an SSH mpint and gets no separate 4-byte prefix here.
						// dtmpstr is deliberately not released at this point, because this encoded
						// K is the first argument to SSH2GenerateKeys below.
						dtmpstr = SBSSHUtils.__Global.WriteSSH2MPInt(FECDHParams.K, FECDHParams.K != null ? FECDHParams.K.Length : 0);
						Hash.Update(dtmpstr, 0, dtmpstr != null ? dtmpstr.Length : 0);

						HashValue = Hash.Finish();
						// The raw hash is copied into the digest struct that matches i, so the
						// branches below can read the one that was filled.
						switch (i)
						{
							case DigestSHA384:
								SBUtils.__Global.ByteArrayToDigest384(HashValue, 0, ref DigestValue384);
								break;
							case DigestSHA512:
								SBUtils.__Global.ByteArrayToDigest512(HashValue, 0, ref DigestValue512);
								break;
							default:
								SBUtils.__Global.ByteArrayToDigest256(HashValue, 0, ref DigestValue256);
								break;
						}
					}
					finally
					{
						object HashObj = Hash;
						SBUtils.__Global.FreeAndNil(ref HashObj);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(ErrorKexFailed);
					CloseByError(DisconnectKexFailed, "Key exchange failed");
					return;
				}

				// If there is no SessionID, we should create it
				if (FSSH2State != TSBSSHState.ssEstablished)
					SBUtils.__Global.SetLength(ref FSSH2Params.SessionID, d);
				// The session ID is written only while the connection is not yet established. On a
				// later re-key it keeps the first exchange's hash. S always receives the current
				// hash and is the data that gets signed.
				SBUtils.__Global.SetLength(ref S, d);
				if (i == DigestSHA384)
				{
					if (FSSH2State != TSBSSHState.ssEstablished)
						SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray384(DigestValue384), 0, FSSH2Params.SessionID, 0, d);
					SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray384(DigestValue384), 0, S, 0, d);

					SSH2GenerateKeys(dtmpstr, SBUtils.__Global.DigestToByteArray384(DigestValue384), d);
				}
				else if (i == DigestSHA512)
				{
					if (FSSH2State != TSBSSHState.ssEstablished)
						SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray512(DigestValue512), 0, FSSH2Params.SessionID, 0, d);
					SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray512(DigestValue512), 0, S, 0, d);

					SSH2GenerateKeys(dtmpstr, SBUtils.__Global.DigestToByteArray512(DigestValue512), d);
				}
				else
				{
					if (FSSH2State != TSBSSHState.ssEstablished)
						SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray256(DigestValue256), 0, FSSH2Params.SessionID, 0, d);
					SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray256(DigestValue256), 0, S, 0, d);

					SSH2GenerateKeys(dtmpstr, SBUtils.__Global.DigestToByteArray256(DigestValue256), d);
				}
				// The signature is made with the same host key index chosen above, over the d
				// bytes of the exchange hash.
				Signature = SSH2CalculateSignature(S, KeyIdx);

				// The key blob is fetched again here for the reply, because the KeyBlob buffer is
				// released in the finally block.
				SSH2SendKexECDHReply(GetKeyBlob(CurrentKey), Signature, 31);
			}
			finally
			{
				// These releases run on every path, so the buffers are cleared even when the
				// connection was closed by an error.
				SBUtils.__Global.ReleaseArray(ref KeyBlob);
				SBUtils.__Global.ReleaseArray(ref Q_C);
				SBUtils.__Global.ReleaseArray(ref Q_X);
				SBUtils.__Global.ReleaseArray(ref Q_Y);
				SBUtils.__Global.ReleaseArray(ref dtmpstr);
				SBUtils.__Global.ReleaseArray(ref KeyBlob2);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref Signature);
			}
		}

		/// <summary>
		/// Processes the Curve25519 init packet with the same flow as the ECDH variant. The hash is
		/// always SHA-256, so the hash, session ID and S are all fixed at 32 bytes.
		/// </summary>
		protected internal void SSH2ParseKexC25519Init(byte[] Buffer, int Size)
		{
			const int DigestSHA256 = 28932;
			const int ErrorKexFailed = 103;
			const int ErrorMalformedPacket = 6;
			const int DisconnectProtocolError = 2;
			const int DisconnectKexFailed = 3;

			byte[] KeyBlob = null, KeyBlob2 = null, S = null, Signature = null;
			byte[] dtmpstr = null, dtmpstr2 = null;
			int len;
			SBHashFunction.TElHashFunction Hash;
			byte[] HashValue;
			TMessageDigest256 DigestValue = new TMessageDigest256();
			TElSSHKey CurrentKey = null;
			int KeyIdx;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				DoDebug("Executing SSH2ParseKexC25519Init", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexC25519Init", Buffer, 0, Size);
			}

			if (KeyStorage == null)
			{
				DoError(ErrorKexFailed);
				CloseByError(DisconnectKexFailed, "Key exchange failed");
				return;
			}

			try
			{
				KeyIdx = FindKeyByAlgorithm(PublicKeyAlgorithm);
				CurrentKey = KeyStorage[KeyIdx];
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(ErrorKexFailed);
				CloseByError(DisconnectKexFailed, "Key exchange failed");
				return;
			}
			try
			{
				try
				{
					// The client's public key is read from offset 1. Any length other than 32,
					// including an empty read, is rejected as a malformed packet.
					dtmpstr2 = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
					if ((dtmpstr2 != null ? dtmpstr2.Length : 0) != 32)
						throw new EElSSHError("Unsupported key type");
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(ErrorMalformedPacket);
					CloseByError(DisconnectProtocolError, "Invalid packet");
					return;
				}

				KeyBlob = GetKeyBlob(CurrentKey);

				try
				{
					KeyBlob2 = SBSSHUtils.__Global.ReadBuffer(KeyBlob, 0, KeyBlob != null ? KeyBlob.Length : 0);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(ErrorMalformedPacket);
					CloseByError(DisconnectProtocolError, "Invalid packet");
					return;
				}

				// Generation comes first, and then the power step with the client key. Both must
				// have set FC25519Params.PublicKey and K before hashing starts.
				SSH2KexC25519Generate();

				SSH2KexC25519Power(dtmpstr2);

				try
				{
					// Unlike the ECDH variant, the digest here does not depend on the algorithm
					// number.
					Hash = new SBHashFunction.TElHashFunction(DigestSHA256, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						len = FHandshakeParams.ClientVersionString != null ? FHandshakeParams.ClientVersionString.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ClientVersionString, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = FHandshakeParams.ServerVersionString != null ? FHandshakeParams.ServerVersionString.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ServerVersionString, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = FHandshakeParams.ClientKexInit != null ? FHandshakeParams.ClientKexInit.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ClientKexInit, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);
						
						len = FHandshakeParams.ServerKexInit != null ? FHandshakeParams.ServerKexInit.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FHandshakeParams.ServerKexInit, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = KeyBlob != null ? KeyBlob.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(KeyBlob, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						// The client key and then the server key are hashed as length-prefixed
						// strings, in the same position the ECDH points take.
						len = dtmpstr2 != null ? dtmpstr2.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(dtmpstr2, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = FC25519Params.PublicKey != null ? FC25519Params.PublicKey.Length : 0;
						dtmpstr = SBUtils.__Global.GetBytes32((uint)len);
						Hash.Update(dtmpstr, 0, 4);
						Hash.Update(FC25519Params.PublicKey, 0, len);
						SBUtils.__Global.ReleaseArray(ref dtmpstr);

						len = FC25519Params.K != null ? FC25519Params.K.Length : 0;
						// As in the ECDH variant, the mpint-encoded K stays in dtmpstr and is
						// handed to SSH2GenerateKeys below.
						dtmpstr = SBSSHUtils.__Global.WriteSSH2MPInt(FC25519Params.K, len);
						Hash.Update(dtmpstr, 0, dtmpstr != null ? dtmpstr.Length : 0);

						HashValue = Hash.Finish();
						SBUtils.__Global.ByteArrayToDigest256(HashValue, 0, ref DigestValue);
					}
					finally
					{
						object HashObj = Hash;
						SBUtils.__Global.FreeAndNil(ref HashObj);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoError(ErrorKexFailed);
					CloseByError(DisconnectKexFailed, "Key exchange failed");
					return;
				}

				// If there is no SessionID, we should create it
				if (FSSH2State != TSBSSHState.ssEstablished)
					SBUtils.__Global.SetLength(ref FSSH2Params.SessionID, 32);
				SBUtils.__Global.SetLength(ref S, 32);
				if (FSSH2State != TSBSSHState.ssEstablished)
					SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray256(DigestValue), 0, FSSH2Params.SessionID, 0, 32);
				SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray256(DigestValue), 0, S, 0, 32);
				SSH2GenerateKeys(dtmpstr, SBUtils.__Global.DigestToByteArray256(DigestValue), 32);

				// The 32-byte hash in S is signed with the host key, and the reply carries a
				// freshly fetched key blob together with that signature.
				Signature = SSH2CalculateSignature(S, KeyIdx);
				SSH2SendKexC25519Reply(GetKeyBlob(CurrentKey), Signature, 31);
			}
			finally
			{
				// The finally block releases the working buffers, including the encoded K in
				// dtmpstr, on every exit path.
				SBUtils.__Global.ReleaseArray(ref KeyBlob);
				SBUtils.__Global.ReleaseArray(ref dtmpstr2);
				SBUtils.__Global.ReleaseArray(ref dtmpstr);
				SBUtils.__Global.ReleaseArray(ref KeyBlob2);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref Signature);
			}
		}
	}
}
