/*
 * Server-side SSH key exchange: these handlers parse the client's key-exchange packet, build and
 * hash the exchange data, derive session keys and send a signed reply. The C448 and RSA handlers
 * hash the version strings, both KEXINIT payloads, the host key and the exchange values in a fixed
 * order. Each then sets the session ID from the first exchange hash, calls SSH2GenerateKeys and
 * sends the reply. SSH2GenerateKeys calls SSH2ProduceKeyData six times, each with a different
 * one-byte label, and stores the results in FPendingKeys. The group-exchange request parsers only
 * record the client's requested sizes in shared fields before passing control to
 * SSH2ProcessKexDHGexRequest.
 */
using System;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBTypes;
using SBCryptoProv;

namespace SBSSHServer
{
	public partial class TElSSHServer : TElSSHClass
	{
		/// <summary>
		/// Processes KEX C448 INIT packet.
		/// </summary>
		/// <param name="Buffer">The packet.</param>
		/// <param name="Size">The packet length.</param>
		protected internal void SSH2ParseKexC448Init(byte[] Buffer, int Size)
		{
			byte[] ClientPubKey = null, ExchangeHashBlob = null;
			TElHashFunction H;
			byte[] ExchangeHash;
			TMessageDigest512 ExchangeHashDigest;
			byte[] HostKeyBlob = null, SignedData = null, Signature = null;
			byte[] sharedSecret = null;
			byte[] sid = null;
			TElSSHKey Key;
			int KeyIndex;
			// Holds the finished exchange hash as a 64-byte digest, which is later copied into
			// both the session ID and the data to be signed.
			ExchangeHashDigest = new TMessageDigest512();
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				DoDebug("Executing SSH2ParseKexC448Init", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexC448Init", Buffer, 0, Size);
			}
			// With no key storage there is no host key to sign with, so the exchange is aborted
			// before the packet is parsed.
			if (KeyStorage == null)
			{
				DoError(103);
				CloseByError(3, "Key exchange failed");
				return;
			}
			try
			{
				// The host key is chosen by the negotiated PublicKeyAlgorithm, and KeyIndex is
				// kept for SSH2CalculateSignature. Any failure in the lookup goes to
				// DefaultExceptionHandler, which either asks for a rethrow or lets the connection
				// be closed.
				KeyIndex = FindKeyByAlgorithm(PublicKeyAlgorithm);
				Key = KeyStorage[KeyIndex];
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
				DoError(103);
				CloseByError(3, "Key exchange failed");
				return;
			}
			try
			{
				try
				{
					// Reading starts at offset 1, past the packet's first byte. A client value
					// that is not exactly 56 bytes long, including a null read, is treated as an
					// invalid packet.
					ClientPubKey = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
					if ((ClientPubKey != null ? ClientPubKey.Length : 0) != 56)
						throw new SBSSHCommon.EElSSHError("Unsupported key type");
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(6);
					CloseByError(2, "Invalid packet");
					return;
				}
				// The host key blob is hashed below with its own length prefix, and GetKeyBlob is
				// called again for the reply.
				HostKeyBlob = GetKeyBlob(Key);
				try
				{
					ExchangeHashBlob = SBSSHUtils.__Global.ReadBuffer(HostKeyBlob, 0, HostKeyBlob != null ? HostKeyBlob.Length : 0);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(6);
					CloseByError(2, "Invalid packet");
					return;
				}
				// These two calls fill FC448Params, and the hash below reads its PublicKey and K,
				// so both calls must run before the hashing starts.
				SSH2KexC448Generate();
				SSH2KexC448Power(ClientPubKey);
				try
				{
					H = new TElHashFunction(28934, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
					try
					{
						// Each field enters the hash as a 4-byte length from GetBytes32 followed
						// by the field's bytes. A null field adds a zero length and no data, and
						// sid is reused as the prefix buffer and released after each field.
						int tmpStrLen1 = FHandshakeParams.ClientVersionString != null ? FHandshakeParams.ClientVersionString.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen1));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ClientVersionString, 0, FHandshakeParams.ClientVersionString != null ? FHandshakeParams.ClientVersionString.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen2 = FHandshakeParams.ServerVersionString != null ? FHandshakeParams.ServerVersionString.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen2));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ServerVersionString, 0, FHandshakeParams.ServerVersionString != null ? FHandshakeParams.ServerVersionString.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen3 = FHandshakeParams.ClientKexInit != null ? FHandshakeParams.ClientKexInit.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen3));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ClientKexInit, 0, FHandshakeParams.ClientKexInit != null ? FHandshakeParams.ClientKexInit.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen4 = FHandshakeParams.ServerKexInit != null ? FHandshakeParams.ServerKexInit.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen4));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ServerKexInit, 0, FHandshakeParams.ServerKexInit != null ? FHandshakeParams.ServerKexInit.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen5 = HostKeyBlob != null ? HostKeyBlob.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen5));
						H.Update(sid, 0, 4);
						H.Update(HostKeyBlob, 0, HostKeyBlob != null ? HostKeyBlob.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						// The client's value goes in before the server's own public value, then K.
						// The order of the fields fixes the hash value, so changing it changes the
						// hash.
						int tmpStrLen6 = ClientPubKey != null ? ClientPubKey.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen6));
						H.Update(sid, 0, 4);
						H.Update(ClientPubKey, 0, ClientPubKey != null ? ClientPubKey.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen7 = FC448Params.PublicKey != null ? FC448Params.PublicKey.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen7));
						H.Update(sid, 0, 4);
						H.Update(FC448Params.PublicKey, 0, FC448Params.PublicKey != null ? FC448Params.PublicKey.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						// K is encoded by WriteSSH2MPInt and hashed with no extra prefix. The same
						// encoded bytes are passed to SSH2GenerateKeys as the shared secret.
						sharedSecret = SBSSHUtils.__Global.WriteSSH2MPInt(FC448Params.K, FC448Params.K != null ? FC448Params.K.Length : 0);
						H.Update(sharedSecret, 0, sharedSecret != null ? sharedSecret.Length : 0);
						ExchangeHash = H.Finish();
						SBUtils.__Global.ByteArrayToDigest512(ExchangeHash, 0, ref ExchangeHashDigest);
					}
					finally
					{
						// FreeAndNil takes a ref object, so the hash is passed through a local
						// variable and the nulled result is cast back.
						object o = H;
						SBUtils.__Global.FreeAndNil(ref o);
						H = (TElHashFunction)o;
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(103);
					CloseByError(3, "Key exchange failed");
					return;
				}
				// The session ID is written only while the connection is not yet established. A
				// later re-exchange keeps the first session ID, while the new keys still come from
				// the new hash.
				if (FSSH2State != TSBSSHState.ssEstablished)
				{
					SBUtils.__Global.SetLength(ref FSSH2Params.SessionID, 64);
				}
				SBUtils.__Global.SetLength(ref SignedData, 64);
				if (FSSH2State != TSBSSHState.ssEstablished)
				{
					SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray512(ExchangeHashDigest), 0, FSSH2Params.SessionID, 0, 64);
				}
				// SignedData is a separate copy, so the finally block can release it without
				// touching the session ID.
				SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray512(ExchangeHashDigest), 0, SignedData, 0, 64);
				// Keys are derived and stored as pending before the reply is sent, using the full
				// 64 bytes of the hash as H.
				SSH2GenerateKeys(sharedSecret, SBUtils.__Global.DigestToByteArray512(ExchangeHashDigest), 64);
				Signature = SSH2CalculateSignature(SignedData, KeyIndex);
				SSH2SendKexC448Reply(GetKeyBlob(Key), Signature, 31);
			}
			finally
			{
				// This cleanup also runs on the early returns from the inner catch blocks, so
				// every temporary buffer is released on every path.
				SBUtils.__Global.ReleaseArray(ref HostKeyBlob);
				SBUtils.__Global.ReleaseArray(ref ClientPubKey);
				SBUtils.__Global.ReleaseArray(ref sid);
				SBUtils.__Global.ReleaseArray(ref sharedSecret);
				SBUtils.__Global.ReleaseArray(ref ExchangeHashBlob);
				SBUtils.__Global.ReleaseArray(ref SignedData);
				SBUtils.__Global.ReleaseArray(ref Signature);
			}
		}

		/// <summary>
		/// Processes DH GEX REQUEST packet.
		/// </summary>
		/// <param name="Buffer">The packet.</param>
		/// <param name="Size">The packet length.</param>
		protected internal void SSH2ParseKexDHGexRequest(byte[] Buffer, int Size)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				DoDebug("Executing SSH2ParseKexDHGexRequest", 2);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexDHGexRequest", Buffer, 0, Size);
			}
			try
			{
				// Three 4-byte values are read at offsets 1, 5 and 9, after the first byte, into
				// dhNMi, dhN and dhNMa. A failed read goes to the catch block, and
				// SSH2ProcessKexDHGexRequest is not called.
				dhNMi = (int)SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
				dhN = (int)SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
				dhNMa = (int)SBSSHUtils.__Global.ReadLength(Buffer, 9, Size);
				// A false flag marks the three-value form of the request for the processing that
				// follows.
				FOldGexUsed = false;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
				DoError(6);
				CloseByError(2, "Invalid packet");
				return;
			}
			SSH2ProcessKexDHGexRequest();
		}

		/// <summary>
		/// Processes DH GEX REQUEST (ver.00) packet.
		/// </summary>
		/// <param name="Buffer">The packet.</param>
		/// <param name="Size">The packet length.</param>
		protected internal void SSH2ParseKexDHGexRequestOld(byte[] Buffer, int Size)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexDHGexRequestOld", Buffer, 0, Size);
				DoDebug("Executing SSH2ParseKexDHGexRequest", 2);
			}
			try
			{
				// The older form carries only one value, so dhNMi and dhNMa are zeroed and
				// FOldGexUsed is set to mark that form.
				dhN = (int)SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
				dhNMi = 0;
				dhNMa = 0;
				FOldGexUsed = true;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
				DoError(6);
				CloseByError(2, "Invalid packet");
				return;
			}
			SSH2ProcessKexDHGexRequest();
		}

		/// <summary>
		/// Processes RSA SECRET packet.
		/// </summary>
		/// <param name="Buffer">The packet.</param>
		/// <param name="Size">The packet length.</param>
		protected internal void SSH2ParseKexRSASecret(byte[] Buffer, int Size)
		{
			byte[] CryptedSecret = null, HostKeyBlob = null;
			TElRSAPublicKeyCrypto RSACrypto;
			TElRSAKeyMaterial RSAMat;
			int HashAlgorithm, OutputSize;
			byte[] DecryptedSecret = null;
			TElHashFunction H;
			byte[] ExchangeHash = null, Sig = null;
			byte[] sid = null;
			TElSSHKey Key;
			byte[] buf = null;
			int len;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ParseKexRSASecret", Buffer, 0, Size);
			}
			try
			{
				try
				{
					// The client's encrypted secret is kept as read. Its exact bytes enter the
					// exchange hash later, as well as being decrypted.
					CryptedSecret = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
					// The decryption key comes from KexKeyStorage at FKexKeyIndex, which is
					// separate from FAuthKeyIndex, the key used for signing.
					Key = KexKeyStorage[FKexKeyIndex];
					var OldFormat = Key.KeyFormat;
					try
					{
						// The key format is switched to OpenSSH only to export the private key,
						// and the finally block restores the caller's format even if saving
						// throws.
						Key.KeyFormat = TSBSSHKeyFormat.kfOpenSSH;
						len = 0;
						// Two passes: the first call with len zero reports the size needed, buf is
						// resized to it, and the second call writes the key.
						Key.SavePrivateKey(ref buf, ref len, "");
						SBUtils.__Global.SetLength(ref buf, len);
						Key.SavePrivateKey(ref buf, ref len, "");
					}
					finally
					{
						Key.KeyFormat = OldFormat;
					}
					HostKeyBlob = GetKeyBlob(Key);
					RSACrypto = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
					try
					{
						RSAMat = new TElRSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
						try
						{
							RSAMat.LoadSecret(buf, 0, len);
							RSACrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
							// KexAlgorithm 4 selects one hash identifier and any other value
							// selects the other. The same identifier is used for OAEP padding and
							// for the exchange hash, so the two stay consistent.
							if (FSSH2Params.KexAlgorithm == 4)
							{
								HashAlgorithm = 28929;
							}
							else
							{
								HashAlgorithm = 28932;
							}
							RSACrypto.HashAlgorithm = HashAlgorithm;
							RSACrypto.KeyMaterial = RSAMat;
							OutputSize = 0;
							// Decryption uses the same two-pass sizing: the first call fills
							// OutputSize, and the final SetLength trims the buffer to the length
							// actually written.
							RSACrypto.Decrypt(CryptedSecret, 0, CryptedSecret != null ? CryptedSecret.Length : 0, ref DecryptedSecret, 0, ref OutputSize);
							SBUtils.__Global.SetLength(ref DecryptedSecret, OutputSize);
							RSACrypto.Decrypt(CryptedSecret, 0, CryptedSecret != null ? CryptedSecret.Length : 0, ref DecryptedSecret, 0, ref OutputSize);
							SBUtils.__Global.SetLength(ref DecryptedSecret, OutputSize);
						}
						finally
						{
							object o = RSAMat;
							SBUtils.__Global.FreeAndNil(ref o);
							RSAMat = (TElRSAKeyMaterial)o;
						}
					}
					finally
					{
						object o = RSACrypto;
						SBUtils.__Global.FreeAndNil(ref o);
						RSACrypto = (TElRSAPublicKeyCrypto)o;
					}
					H = new TElHashFunction(HashAlgorithm, (TElCustomCryptoProvider)null);
					try
					{
						int tmpStrLen1 = FHandshakeParams.ClientVersionString != null ? FHandshakeParams.ClientVersionString.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen1));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ClientVersionString, 0, FHandshakeParams.ClientVersionString != null ? FHandshakeParams.ClientVersionString.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen2 = FHandshakeParams.ServerVersionString != null ? FHandshakeParams.ServerVersionString.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen2));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ServerVersionString, 0, FHandshakeParams.ServerVersionString != null ? FHandshakeParams.ServerVersionString.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen3 = FHandshakeParams.ClientKexInit != null ? FHandshakeParams.ClientKexInit.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen3));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ClientKexInit, 0, FHandshakeParams.ClientKexInit != null ? FHandshakeParams.ClientKexInit.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen4 = FHandshakeParams.ServerKexInit != null ? FHandshakeParams.ServerKexInit.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen4));
						H.Update(sid, 0, 4);
						H.Update(FHandshakeParams.ServerKexInit, 0, FHandshakeParams.ServerKexInit != null ? FHandshakeParams.ServerKexInit.Length : 0);
						// PubHostKey is appended right after the server KEXINIT, with no length
						// prefix of its own.
						H.Update(FHandshakeParams.PubHostKey, 0, FHandshakeParams.PubHostKey != null ? FHandshakeParams.PubHostKey.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen5 = HostKeyBlob != null ? HostKeyBlob.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen5));
						H.Update(sid, 0, 4);
						H.Update(HostKeyBlob, 0, HostKeyBlob != null ? HostKeyBlob.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						int tmpStrLen6 = CryptedSecret != null ? CryptedSecret.Length : 0;
						sid = SBUtils.__Global.GetBytes32((uint)(tmpStrLen6));
						H.Update(sid, 0, 4);
						// The encrypted secret gets a length prefix, and the decrypted secret that
						// follows is appended as raw bytes.
						H.Update(CryptedSecret, 0, CryptedSecret != null ? CryptedSecret.Length : 0);
						H.Update(DecryptedSecret, 0, DecryptedSecret != null ? DecryptedSecret.Length : 0);
						SBUtils.__Global.ReleaseArray(ref sid);
						ExchangeHash = H.Finish();
					}
					finally
					{
						object o = H;
						SBUtils.__Global.FreeAndNil(ref o);
						H = (TElHashFunction)o;
					}
					// The signature covers the raw exchange hash and is computed before the
					// session ID and keys are set.
					Sig = SSH2CalculateSignature(ExchangeHash, FAuthKeyIndex);
					// The session ID takes the exchange hash's own length here, rather than the
					// fixed 64 bytes used in the C448 handler.
					if (FSSH2State != TSBSSHState.ssEstablished)
					{
						SBUtils.__Global.SetLength(ref FSSH2Params.SessionID, ExchangeHash != null ? ExchangeHash.Length : 0);
					}
					if (FSSH2State != TSBSSHState.ssEstablished)
					{
						SBUtils.__Global.SBMove(ExchangeHash, 0, FSSH2Params.SessionID, 0, ExchangeHash != null ? ExchangeHash.Length : 0);
					}
					// The decrypted secret serves as K for key derivation, and the hash length
					// serves as HSize.
					SSH2GenerateKeys(DecryptedSecret, ExchangeHash, ExchangeHash != null ? ExchangeHash.Length : 0);
					SSH2SendKexRSADone(Sig);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					// Any failure in this block, decryption included, closes the connection with
					// the key-exchange failure message unless the handler asks for a rethrow.
					DoError(6);
					CloseByError(3, "Key exchange failed");
					return;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref CryptedSecret);
				SBUtils.__Global.ReleaseArray(ref DecryptedSecret);
				SBUtils.__Global.ReleaseArray(ref sid);
				SBUtils.__Global.ReleaseArray(ref HostKeyBlob);
				SBUtils.__Global.ReleaseArray(ref ExchangeHash);
				SBUtils.__Global.ReleaseArray(ref Sig);
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		/// <summary>
		/// Generates cryptographic keys.
		/// </summary>
		/// <param name="K">Pointer to Diffie-Hellman/RSA shared secret data.</param>
		/// <param name="H">Pointer to session id.</param>
		/// <param name="HSize">Size of session id.</param>
		/// <param name="Salt">Key salt.</param>
		/// <param name="Needed">Key length.</param>
		protected internal byte[] SSH2ProduceKeyData(byte[] K, byte[] H, int HSize, byte[] Salt, int Needed)
		{
			byte[] Result = null, Tmp, MD;
			// The first round hashes K, the first HSize bytes of H, the one-byte Salt and the
			// session ID, in that order.
			TElHashFunction Hash = new TElHashFunction(FSSH2Params.HashAlgorithm, (TElCustomCryptoProvider)null);
			try
			{
				Hash.Update(K, 0, K != null ? K.Length : 0);
				Hash.Update(H, 0, HSize);
				Hash.Update(Salt, 0, Salt != null ? Salt.Length : 0);
				Hash.Update(FSSH2Params.SessionID, 0, FSSH2Params.SessionID != null ? FSSH2Params.SessionID.Length : 0);
				MD = Hash.Finish();
			}
			finally
			{
				object o = Hash;
				SBUtils.__Global.FreeAndNil(ref o);
				Hash = (TElHashFunction)o;
			}
			// Result starts as a copy of the first digest, and MD is released once copied.
			SBUtils.__Global.SetLength(ref Result, MD != null ? MD.Length : 0);
			SBUtils.__Global.SBMove(MD, 0, Result, 0, Result != null ? Result.Length : 0);
			SBUtils.__Global.ReleaseArray(ref MD);
			// Each extra round hashes K, H and all of Result so far, without Salt or session ID,
			// and appends the digest. Example: with a 32-byte digest and Needed 40, one extra
			// round makes 64 bytes, which are cut to 40.
			while (!((Result != null ? Result.Length : 0) >= Needed))
			{
				Hash = new TElHashFunction(FSSH2Params.HashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					Hash.Update(K, 0, K != null ? K.Length : 0);
					Hash.Update(H, 0, HSize);
					Hash.Update(Result, 0, Result != null ? Result.Length : 0);
					MD = Hash.Finish();
				}
				finally
				{
					object o = Hash;
					SBUtils.__Global.FreeAndNil(ref o);
					Hash = (TElHashFunction)o;
				}
				Tmp = Result;
				Result = SBUtils.__Global.SBConcatArrays(Tmp, MD);
				SBUtils.__Global.ReleaseArray(ref Tmp);
				SBUtils.__Global.ReleaseArray(ref MD);
			}
			// Truncation to Needed covers every case. When Needed is at most one digest long no
			// extra round runs, and a Needed of 0 yields an empty array.
			SBUtils.__Global.SetLength(ref Result, Needed);
			return Result;
		}

		/// <summary>
		/// Generates cryptographic keys.
		/// </summary>
		/// <param name="K">Pointer to Diffie-Hellman/RSA shared secret data.</param>
		/// <param name="H">Pointer to session id.</param>
		/// <param name="HSize">Size of session id.</param>
		protected internal void SSH2GenerateKeys(byte[] K, byte[] H, int HSize)
		{
			byte[] IVCS, IVSC, EKCS, EKSC, IKCS, IKSC;
			byte[] preKey = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				DoDebug("Executing SSH2GenerateKeys", 2);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2GenerateKeys", "");
			}
			// A single one-byte buffer is reused, with its label changed before each call. Labels
			// 0x41 to 0x46 give six separate derivations for the IVs, cipher keys and MAC keys in
			// each direction.
			SBUtils.__Global.SetLength(ref preKey, 1);
			preKey[0] = 0x41;
			// Each output length comes from a constant table indexed by the negotiated algorithm
			// for that direction, so an index outside a table's range fails here.
			IVCS = SSH2ProduceKeyData(K, H, HSize, preKey, SBSSHConstants.__Global.SSH2CipherBlockSizes[this.FSSH2Params.EncryptionAlgorithmCS]);
			preKey[0] = 0x42;
			IVSC = SSH2ProduceKeyData(K, H, HSize, preKey, SBSSHConstants.__Global.SSH2CipherBlockSizes[this.FSSH2Params.EncryptionAlgorithmSC]);
			preKey[0] = 0x43;
			EKCS = SSH2ProduceKeyData(K, H, HSize, preKey, SBSSHConstants.__Global.SSH2CipherKeyLengths[this.FSSH2Params.EncryptionAlgorithmCS]);
			preKey[0] = 0x44;
			EKSC = SSH2ProduceKeyData(K, H, HSize, preKey, SBSSHConstants.__Global.SSH2CipherKeyLengths[this.FSSH2Params.EncryptionAlgorithmSC]);
			preKey[0] = 0x45;
			IKCS = SSH2ProduceKeyData(K, H, HSize, preKey, SBSSHConstants.__Global.SSH2MacKeySizes[this.FSSH2Params.MacAlgorithmCS]);
			preKey[0] = 0x46;
			IKSC = SSH2ProduceKeyData(K, H, HSize, preKey, SBSSHConstants.__Global.SSH2MacKeySizes[this.FSSH2Params.MacAlgorithmSC]);
			// The new keys are only stored in FPendingKeys here. The as-cast gives null if
			// FPendingKeys is another type, and the assignments would then throw.
			TElSSHPendingKeys _d = FPendingKeys as TElSSHPendingKeys;
			_d.IVCS = IVCS;
			_d.IVSC = IVSC;
			_d.EKCS = EKCS;
			_d.EKSC = EKSC;
			_d.IKCS = IKCS;
			_d.IKSC = IKSC;
		}
	}
}
