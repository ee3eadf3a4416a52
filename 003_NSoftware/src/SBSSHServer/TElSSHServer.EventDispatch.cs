/*
 * Connects the SSH server's protocol handling to user event handlers and provides helpers for key
 * exchange, terminal modes, client key parsing and shutdown. Algorithm names are turned into
 * indexes in the SBSSHConstants name tables. The group-exchange reply is built in FOutBuffer and
 * sent through SSH2SendOnTransportLayer. The public-key and host-based wrappers call KeyBlob2Key
 * to turn a client key blob into a TElSSHKey, which also collects certificates and OCSP responses
 * into temporary storages that are validated and then freed. Most bool Do* wrappers return a fixed
 * default when no handler is assigned, and CloseByError sends a disconnect, closes the tunnel
 * connections and then the connection.
 */
using System;


using SBEncoding;
using SBStrUtils;

using SBCustomCertStorage;
using SBSSHCommon;
using SBUtils;
using SBSSHConstants;
using SBSSHUtils;
using SBSSHTransportKeys;
using SBRandom;
using SBSSHTypes;
using SBLists;
using SBSSHKEX;
using SBSSHAuthHandler;
using SBX509;
using SBSSHMACBase;
using SBSSHCipher;
using SBZlib;
using SBChannel;

#pragma warning disable 1574
#pragma warning disable 1591

namespace SBSSHServer
{
	public partial class TElSSHServer
	{
		protected internal void GenerateDHX()
		{
			TElSSHServer self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "GenerateDHX", "");
			// Fills the private exponent X with random data as long as the group prime P, so
			// FDHParams.P must already be set before this is called.
			SBRandom.__Global.SBRndGenerateLInt(FDHParams.X, FDHParams.P.Length);
		}

		/// <summary>
		/// Linear search over indexes 0 through 28 of SSH2KexStrings; returns the first index whose
		/// name compares equal, or -1 when none does. The four methods below work the same way over
		/// their own tables and bounds.
		/// </summary>
		protected internal int SSH2GetKexByName(string KexStr)
		{
			int i = 0;
			int result = -1;
			int last = 28;
			for (i = 0; i <= last; i++)
				if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2KexStrings[i], KexStr) == 0)
				{
					result = i;
					return result;
				}
			return result;
		}

		protected internal int SSH2GetEncryptionAlgorithmByName(string EncStr)
		{
			int i = 0;
			int result = -1;
			// Indexes 0 through 36 are checked, 37 entries in all.
			int last = 36;
			for (i = 0; i <= last; i++)
				if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CipherStrings[i], EncStr) == 0)
				{
					result = i;
					return result;
				}
			return result;
		}

		protected internal int SSH2GetPublicKeyAlgorithmByName(string PubStr)
		{
			int i = 0;
			int result = -1;
			// Indexes 0 through 40 are checked, 41 entries in all.
			int last = 40;
			for (i = 0; i <= last; i++)
				if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2PublicStrings[i], PubStr) == 0)
				{
					result = i;
					return result;
				}
			return result;
		}

		protected internal int SSH2GetMacAlgorithmByName(string MacStr)
		{
			int i = 0;
			int result = -1;
			// Indexes 0 through 20 are checked, 21 entries in all.
			int last = 20;
			for (i = 0; i <= last; i++)
				if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2MacStrings[i], MacStr) == 0)
				{
					result = i;
					return result;
				}
			return result;
		}

		protected internal int SSH2GetCompressionAlgorithmByName(string CompStr)
		{
			int i = 0;
			int result = -1;
			// Only three compression names, indexes 0 to 2, are searched.
			int last = 2;
			for (i = 0; i <= last; i++)
				if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CompStrings[i], CompStr) == 0)
				{
					result = i;
					return result;
				}
			return result;
		}

		protected internal void SSH2ProcessKexDHGexRequest()
		{
			TElSSHServer self = this;
			int PacketLength = 0;
			byte[] PValue = new byte[0]; byte[] GValue = new byte[0]; byte[] Buf = new byte[0]; int Len = 0;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ProcessKexDHGexRequest", "");
			// FindSuitableDHGroup writes the chosen prime and generator into FDHParams.P and G. If
			// it fails, the error is reported and the connection is closed before any reply is
			// built.
			if (!self.FindSuitableDHGroup(FDHParams.P, FDHParams.G))
			{
				self.DoError(103);
				self.CloseByError(3, "Key exchange failed");
				return;
			}
			// Multiplying by 32 treats Length as a count of 32-bit words. For example, a prime of
			// Length 64 gives FKexBits = 2048.
			FKexBits = ((int)(FDHParams.P.Length) * 32);
			// The payload starts at offset 5, after the four-byte packet length and the
			// padding-length byte. This is the message-type byte, and the body follows from offset
			// 6.
			FOutBuffer[5] = 31;
			// Len is passed by ref and comes back as the number of bytes written. It is reset to
			// the buffer size before each LIntToPointer call.
			Len = 10000;
			SBUtils.__Global.SetLength(ref Buf, Len);
			SBUtils.__Global.LIntToPointer(FDHParams.P, ref Buf, ref Len);
			PValue = SBSSHUtils.__Global.WriteSSH2MPInt(Buf, Len);
			Len = 10000;
			SBUtils.__Global.LIntToPointer(FDHParams.G, ref Buf, ref Len);
			GValue = SBSSHUtils.__Global.WriteSSH2MPInt(Buf, Len);
			PacketLength = (PValue != null ? PValue.Length : 0);
			// The G encoding is appended after the P encoding, so PValue holds mpint P followed by
			// mpint G.
			SBUtils.__Global.SetLength(ref PValue, PacketLength + (GValue != null ? GValue.Length : 0));
			SBUtils.__Global.SBMove(GValue, 0, PValue, PacketLength, (GValue != null ? GValue.Length : 0));
			SBUtils.__Global.SBMove(PValue, 0, FOutBuffer, 6, (PValue != null ? PValue.Length : 0));
			PacketLength = (PValue != null ? PValue.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Buf);
			SBUtils.__Global.ReleaseArray(ref PValue);
			SBUtils.__Global.ReleaseArray(ref GValue);
			// The payload length is the type byte plus both encoded integers.
			self.SSH2SendOnTransportLayer((int)(1 + PacketLength));
		}

		protected internal void SSH2DecodePtyModes(byte[] Modes, SBSSHTerm.TElTerminalInfo TermInfo)
		{
			TElSSHServer self = this;
			// Old opcodes are cleared first so that modes from an earlier request do not survive.
			TermInfo.ClearOpcodes();
			int Length = 0;
			int i = 0;
			Length = (Modes != null ? Modes.Length : 0);
			i = 0;
			byte c;
			int tmp;
			try
			{
				while (i < Length)
				{
					c = Modes[i];
					// Each entry is one opcode byte followed by a four-byte value. Decoding stops
					// at opcode 0 or at any opcode of 159 or above, and everything after that
					// point is ignored.
					if ((c == 0) || (c >= 159)) break;
					i++;
					// Example: for bytes [3,0,0,0,127,0] the opcode 3 is read at index 0, the
					// value is read from index 1, i moves to 5, TermInfo[3] becomes 127, and the 0
					// at index 5 ends the loop.
					tmp = (int)(SBSSHUtils.__Global.ReadLength(Modes, i, Length));
					i = i + 4;
					try
					{
						// The value is cut to a short before it is stored.
						TermInfo[c] = (short)(tmp);
					}
					catch (Exception E)
					{
						// A failure to store one opcode is passed to DefaultExceptionHandler.
						// Unless the handler asks for a rethrow, the loop goes on with the next
						// pair.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
						{
							throw;
						}
					}
				}
			}
			catch (Exception E)
			{
				// A read failure, such as a value running past the end, ends decoding. Opcodes
				// stored before the failure are kept unless the handler rethrows.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
				{
					throw;
				}
			}
		}

		protected internal void CloseByError(int ErrorCode, string ReasonLine)
		{
			TElSSHServer self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "CloseByError", SBStrUtils.__Global.IntToStr(ErrorCode) + ", " + ReasonLine);
			// The disconnect goes out before the channels are closed.
			self.SSH2SendDisconnect(ErrorCode, self.EncodeString(ReasonLine));
			TElSSHServerTunnelConnection conn = null;
			int i = 0;
			while (i < FChannels.Count)
			{
				// Only entries that are TElSSHServerTunnelConnection are closed, each with the
				// error close type.
				conn = FChannels[i] as TElSSHServerTunnelConnection;
				if (conn != null)
					conn.DoClose(TSSHCloseType.ctError);
				// DoClose may remove the channel from FChannels, which moves the next channel into
				// slot i. The index therefore advances only while slot i still holds the
				// connection just closed.
				if ((i < FChannels.Count) && (FChannels[i] == conn))
                    i++;
			}
			DoCloseConnection();
		}

		protected internal bool PublicKeyAvailable(int Id)
		{
			TElSSHServer self = this;
			// True when FindKeyByAlgorithm finds a host key for the algorithm id, that is, when it
			// does not return -1.
			bool result = !(self.FindKeyByAlgorithm((short)Id) == -1);
			return result;
		}

		protected internal bool DoAuthAttempt(string Username, int AuthType)
		{
			bool Result = false;
			// The user name is recorded even when the handler is not called.
			FUserName = Username;
			// The handler is consulted only when AuthType's bit is enabled in
			// FAuthenticationTypes. Otherwise the attempt is refused with false.
			if (((FAuthenticationTypes & AuthType) > 0) && (FOnAuthAttempt != null))
				FOnAuthAttempt(this, Username, AuthType, ref Result);
			return Result;
		}

		protected internal bool DoAuthPublicKey(string Username, byte[] KeyBlob)
		{
			TElSSHServer self = this;
			SBSSHKeyStorage.TElSSHKey Key = null;
			string CacheKey = ""; bool Valid = false; bool ChainValid = false; SBCustomCertStorage.TElMemoryCertStorage PeerCertStorage = null; SBOCSPStorage.TElOCSPResponseStorage OCSPStorage = null; bool result = false;
			// The cache entry joins the user name with the hex MD5 of the blob, so the same key
			// offered for two users gives two separate entries.
			CacheKey = Username + SBUtils.__Global.DigestToStr128(ComputeMD5Digest(KeyBlob), true);
			Valid = false;
			ChainValid = true;
			Key = null;
			// A cached entry returns true at once. The handler, blob parsing and certificate
			// validation are all skipped.
			if (FPassedKeys.IndexOf(CacheKey) < 0)
			{
				// With no handler assigned, Valid stays false and the key is refused.
				if (FOnAuthPublicKey != null)
				{
					PeerCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
					OCSPStorage = new SBOCSPStorage.TElOCSPResponseStorage();
					try
					{
						try
						{
							try
							{
								// KeyBlob2Key fills the two storages with any certificates and
								// OCSP responses found in an X.509 blob.
								Key = self.KeyBlob2Key(KeyBlob, PeerCertStorage, OCSPStorage);
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
								{
									throw;
								}
								// When a parse error is swallowed, the method returns false. The
								// finally blocks still free the key and both storages.
								return result;
							}
							FOnAuthPublicKey(this, Username, Key, ref Valid);
						}
						finally
						{
							{
								object tempObject = Key;
								// The key is freed right after the handler returns, so the handler
								// must not keep a reference to it.
								SBUtils.__Global.FreeAndNil(ref tempObject);
								Key = (SBSSHKeyStorage.TElSSHKey)(tempObject);
							}
						}
						// ChainValid starts true, so a key that carries no certificates passes
						// unless validation clears the flag.
						self.DoCertificateValidate(PeerCertStorage, OCSPStorage, ref ChainValid);
						// Only keys accepted by both the handler and certificate validation are
						// cached and have their peer certificate saved.
						if ((Valid) && (ChainValid))
						{
							FPassedKeys.Add(CacheKey);
							self.SavePeerCertificate(PeerCertStorage);
						}
					}
					finally
					{
						{
							object tempObject2 = OCSPStorage;
							SBUtils.__Global.FreeAndNil(ref tempObject2);
							OCSPStorage = (SBOCSPStorage.TElOCSPResponseStorage)(tempObject2);
						}
						{
							object tempObject3 = PeerCertStorage;
							SBUtils.__Global.FreeAndNil(ref tempObject3);
							PeerCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)(tempObject3);
						}
					}
				}
			}
			else
				Valid = true;
			result = (Valid) && (ChainValid);
			return result;
		}

		protected internal bool DoAuthPassword(string Username, string Password, ref bool ForceChangePassword)
		{
			bool Result = false;
			ForceChangePassword = false;
			if (FOnAuthPassword != null)
				FOnAuthPassword(this, Username, Password, ref Result, ref ForceChangePassword);
			return Result;
		}

		protected internal bool DoAuthHostbased(string Username, string ClientUsername, string ClientHostname, byte[] KeyBlob)
		{
			SBSSHKeyStorage.TElSSHKey Key = default(SBSSHKeyStorage.TElSSHKey);
			TElSSHServer self = this;
			bool Valid = false; bool ChainValid = false; SBCustomCertStorage.TElMemoryCertStorage PeerCertStorage = null; SBOCSPStorage.TElOCSPResponseStorage OCSPStorage = null; bool result = false;
			Valid = false;
			ChainValid = true;
			// This works like DoAuthPublicKey but has no cache. The handler runs on every request,
			// and with no handler the result is false.
			if (FOnAuthHostbased != null)
			{
				PeerCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
				OCSPStorage = new SBOCSPStorage.TElOCSPResponseStorage();
				try
				{
					try
					{
						try
						{
							Key = self.KeyBlob2Key(KeyBlob, PeerCertStorage, OCSPStorage);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
							{
								throw;
							}
							return result;
						}
						FOnAuthHostbased(this, Username, ClientUsername, ClientHostname, Key, ref Valid);
					}
					finally
					{
						{
							object tempObject = Key;
							SBUtils.__Global.FreeAndNil(ref tempObject);
							Key = (SBSSHKeyStorage.TElSSHKey)(tempObject);
						}
					}
					self.DoCertificateValidate(PeerCertStorage, OCSPStorage, ref ChainValid);
					// The peer certificate is saved whenever the chain validates, even if the
					// handler rejected the key.
					if (ChainValid)
						self.SavePeerCertificate(PeerCertStorage);
				}
				finally
				{
					{
						object tempObject2 = OCSPStorage;
						SBUtils.__Global.FreeAndNil(ref tempObject2);
						OCSPStorage = (SBOCSPStorage.TElOCSPResponseStorage)(tempObject2);
					}
					{
						object tempObject3 = PeerCertStorage;
						SBUtils.__Global.FreeAndNil(ref tempObject3);
						PeerCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)(tempObject3);
					}
				}
			}
			result = (Valid) && (ChainValid);
			return result;
		}

		protected internal bool DoAuthKeyboardResponse(SBStringList.TElStringList Requests, SBStringList.TElStringList Responses, ref string Name, ref string Instruction, SBStringList.TElStringList NewRequests, SBUtils.TElBits Echoes)
		{
			bool Result = false;
			// Without a handler the result is false and the output parameters are left unchanged.
			if (FOnAuthKeyboardResponse != null)
				FOnAuthKeyboardResponse(this, Requests, Responses, ref Name, ref Instruction, NewRequests, Echoes, ref Result);
			return Result;
		}

		protected internal bool DoAuthPasswordChange(string Username, string OldPassword, string NewPassword)
		{
			bool Result = false;
			if (FOnAuthPasswordChange != null)
				FOnAuthPasswordChange(this, Username, OldPassword, NewPassword, ref Result);
			return Result;
		}

		protected internal SBSSHKeyStorage.TElSSHKey KeyBlob2Key(byte[] Blob, SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOCSPStorage.TElOCSPResponseStorage OCSPStorage)
		{
			int Offset = 0;
			byte[][] Parts = new byte[5][];
			int i = 0; int j = 0;
			SBSSHCommon.TElSSHAuthHandler Handler = null;
			int Size = 0;
			int tmp = 0;
			Offset = 0;
			Size = (Blob != null ? Blob.Length : 0);
			string KeyType = SBSSHUtils.__Global.ReadString(Blob, Offset, Size);
			// The offset skips the four-byte length prefix plus the name. For example, "ssh-rsa"
			// moves Offset to 11.
			Offset = (int)(Offset + ((KeyType != null ? KeyType.Length : 0) + 4));
			i = 0;
			SBSSHKeyStorage.TElSSHKey result = null;
			// Registered auth handlers are tried from index 0 upward until one returns a key or
			// GetAuthHandler returns null. Handlers therefore take priority over the built-in
			// formats below.
			do
			{ Handler = GetAuthHandler(i); i++; if (Handler != null) result = Handler.KeyBlobToKey(KeyType, Blob); }
			while (!((Handler == null) || (result != null)));
			if (result == null)
			{
				SBX509.TElX509Certificate Cert = null; string CurveName = ""; string s = ""; SBOCSPClient.TElOCSPResponse Response = null; int CertCount = 0; int ResponseCount = 0;
				int Len = 0; int n = 0;
				if (SBUtils.__Global.CompareStr(KeyType, "ssh-dss") == 0)
				{
					n = 3;
					i = 0;
					if (i <= n)
					{
						n++;
						do
						{ Parts[i] = SBSSHUtils.__Global.ReadSSH2MPInt(Blob, Offset, Size, ref tmp); Offset = (int)(Offset + ((((Parts[i] != null ? Parts[i].Length : 0) + tmp)))); i++; }
						while (i != n);
					}
					result = new SBSSHKeyStorage.TElSSHKey();
					result.DSSP = Parts[0];
					result.DSSQ = Parts[1];
					result.DSSG = Parts[2];
					result.DSSY = Parts[3];
					result.Algorithm = 1;
				}
				else
					if ((SBUtils.__Global.CompareStr(KeyType, "ssh-rsa") == 0) || (SBUtils.__Global.CompareStr(KeyType, "rsa-sha2-256") == 0) || (SBUtils.__Global.CompareStr(KeyType, "rsa-sha2-512") == 0))
				{
					n = 1;
					i = 0;
					if (i <= n)
					{
						n++;
						do
						{ Parts[i] = SBSSHUtils.__Global.ReadSSH2MPInt(Blob, Offset, Size, ref tmp); Offset = (int)(Offset + ((((Parts[i] != null ? Parts[i].Length : 0) + tmp)))); i++; }
						while (i != n);
					}
					result = new SBSSHKeyStorage.TElSSHKey();
					result.RSAPublicExponent = Parts[0];
					result.RSAPublicModulus = Parts[1];
					result.Algorithm = 0;
				}
				else
					if ((SBUtils.__Global.CompareStr(KeyType, "x509v3-sign-rsa") == 0) || (SBUtils.__Global.CompareStr(KeyType, "x509v3-sign-dss") == 0))
				{
					Cert = new SBX509.TElX509Certificate(null);
					// The rest of the blob after the name is loaded as a single certificate, and
					// the key is imported from it.
					Cert.LoadFromBuffer(Blob, Offset, Size - Offset);
					result = new SBSSHKeyStorage.TElSSHKey();
					try
					{
						result.Import(Cert);
					}
					finally
					{
						{
							object tempObject2 = Cert;
							SBUtils.__Global.FreeAndNil(ref tempObject2);
							Cert = (SBX509.TElX509Certificate)(tempObject2);
						}
					}
				}
				else
					if (SBStrUtils.__Global.StringIndexOf(KeyType, "ecdsa-sha2-") == 0)
				{
					int CurveID = 0;
					CurveID = -1;
					// The curve name is the text after the 11-character "ecdsa-sha2-" prefix. It
					// is matched against identifier indexes 0 through 13, and an unknown name
					// raises "Unsupported key type".
					CurveName = SBStrUtils.__Global.StringSubstring(KeyType, 11);
					n = 13;
					j = 0;
					if (j <= n)
					{
						n++;
						do
						{
							s = SBSSHConstants.__Global.SSH2CurveIdentifierStrings[j];
							if (SBUtils.__Global.CompareStr(CurveName, s) == 0)
							{
								CurveID = j;
								break;
							}
							j++;
						}
						while (j != n);
					}
					if (CurveID == -1)
						throw new SBSSHCommon.EElSSHError("Unsupported key type");
					n = 1;
					i = 0;
					if (i <= n)
					{
						n++;
						do
						{ Parts[i] = SBSSHUtils.__Global.ReadSSH2MPInt(Blob, Offset, Size, ref tmp); Offset = (int)(Offset + ((((Parts[i] != null ? Parts[i].Length : 0) + tmp)))); i++; }
						while (i != n);
					}
					result = new SBSSHKeyStorage.TElSSHKey();
					result.CurveID = CurveID;
					// Only the uncompressed point form, with a leading 0x04 byte, is accepted.
					if (Parts[1][0] != 0x04)
						throw new SBSSHCommon.EElSSHError("Unsupported key type");
					// The coordinates split the rest of the point into equal halves. For a 65-byte
					// point, Len = 32: X is bytes 1 to 32 and Y is bytes 33 to 64.
					Len = ((Parts[1] != null ? Parts[1].Length : 0) - 1) >> 1;
					SBUtils.__Global.SetLength(ref Parts[2], (int)(Len));
					SBUtils.__Global.SetLength(ref Parts[3], (int)(Len));
					SBUtils.__Global.SBMove(Parts[1], 1, Parts[2], 0, (int)(Len));
					SBUtils.__Global.SBMove(Parts[1], 1 + Len, Parts[3], 0, (int)(Len));
					result.ECCQX = Parts[2];
					result.ECCQY = Parts[3];
					result.Algorithm = 2;
				}
				else
					if ((SBUtils.__Global.CompareStr(KeyType, "ssh-ed25519") == 0) || (SBUtils.__Global.CompareStr(KeyType, "ssh-ed448") == 0))
				{
					result = new SBSSHKeyStorage.TElSSHKey();
					result.Algorithm = 3;
					// ssh-ed25519 sets CurveID 12 and ssh-ed448 sets 13. The public key is the
					// single string that follows the name.
					if (SBUtils.__Global.CompareStr(KeyType, "ssh-ed25519") == 0)
						result.CurveID = 12;
					else
						result.CurveID = 13;
					result.EdPublic = SBSSHUtils.__Global.ReadSSH2MPInt(Blob, Offset, Size, ref tmp);
				}
				else
					if ((SBStrUtils.__Global.StringIndexOf(KeyType, "x509v3-ssh-") == 0) || (SBStrUtils.__Global.StringIndexOf(KeyType, "x509v3-ecdsa-sha2-") == 0) || (SBStrUtils.__Global.StringEquals(KeyType, "x509v3-rsa2048-sha256")))
				{
					// The layout is a count of certificates with each one length-prefixed, then a
					// count of OCSP responses, each length-prefixed.
					CertCount = (int)(SBSSHUtils.__Global.ReadLength(Blob, Offset, Size));
					// Between 1 and 1000 certificates are allowed, and each may be at most 32768
					// bytes.
					if ((CertCount == 0) || (CertCount > 1000))
						throw new SBSSHCommon.EElSSHError("Wrong request format");
					Offset = Offset + 4;
					n = CertCount - 1;
					i = 0;
					if (i <= n)
					{
						n++;
						do
						{
							Len = (int)(SBSSHUtils.__Global.ReadLength(Blob, Offset, Size));
							Offset = Offset + 4;
							if (Len > 32768)
								throw new SBSSHCommon.EElSSHError("Wrong request format");
							Cert = new SBX509.TElX509Certificate(null);
							try
							{
								Cert.LoadFromBuffer(Blob, Offset, (int)(Len));
								Offset = (int)(Offset + Len);
								if (CertStorage != null)
									CertStorage.Add(Cert, true);
								// Every certificate goes into CertStorage, but only the first one
								// becomes the returned key.
								if (i == 0)
								{
									result = new SBSSHKeyStorage.TElSSHKey();
									result.Import(Cert);
								}
							}
							finally
							{
								{
									object tempObject3 = Cert;
									SBUtils.__Global.FreeAndNil(ref tempObject3);
									Cert = (SBX509.TElX509Certificate)(tempObject3);
								}
							}
							i++;
						}
						while (i != n);
					}
					ResponseCount = (int)(SBSSHUtils.__Global.ReadLength(Blob, Offset, Size));
					// Zero responses are allowed, but there may be no more than 1000 and no more
					// than the number of certificates.
					if ((ResponseCount > 1000) || (ResponseCount > CertCount))
						throw new SBSSHCommon.EElSSHError("Wrong request format");
					Offset = Offset + 4;
					n = ResponseCount - 1;
					i = 0;
					if (i <= n)
					{
						n++;
						do
						{
							Len = (int)(SBSSHUtils.__Global.ReadLength(Blob, Offset, Size));
							if (Len > 32768)
								throw new SBSSHCommon.EElSSHError("Wrong request format");
							Offset = Offset + 4;
							Response = new SBOCSPClient.TElOCSPResponse();
							try
							{
								Response.Load(Blob, Offset, (int)(Len));
								Offset = (int)(Offset + Len);
								if (OCSPStorage != null)
									OCSPStorage.Add(Response);
							}
							finally
							{
								{
									object tempObject4 = Response;
									SBUtils.__Global.FreeAndNil(ref tempObject4);
									Response = (SBOCSPClient.TElOCSPResponse)(tempObject4);
								}
							}
							i++;
						}
						while (i != n);
					}
				}
				else
					throw new SBSSHCommon.EElSSHError("Unsupported key type");
			}
			return result;
		}

		protected internal void DoAuthFailed(int AuthType)
		{
			// Like DoAuthSucceeded below, the handler fires only for authentication types enabled
			// in FAuthenticationTypes.
			if (((FAuthenticationTypes & AuthType) > 0) && (FOnAuthFailed != null))
				FOnAuthFailed(this, AuthType);
		}

		protected internal void DoAuthSucceeded(int AuthType)
		{
			if (((FAuthenticationTypes & AuthType) > 0) && (FOnAuthSucceeded != null))
				FOnAuthSucceeded(this, AuthType);
		}

		protected internal bool DoFurtherAuthNeeded(string Username)
		{
			// By default no further authentication is required.
			bool Result = false;
			if (FOnFurtherAuthNeeded != null)
				FOnFurtherAuthNeeded(this, Username, ref Result);
			return Result;
		}

		protected internal bool DoBeforeOpenSession()
		{
			// The session, shell, command, subsystem and terminal checks all default to true, so
			// the request is allowed unless a handler refuses it.
			bool Result = true;
			if (FOnBeforeOpenSession != null)
				FOnBeforeOpenSession(this, ref Result);
			return Result;
		}

		protected internal bool DoBeforeOpenShell(SBSSHCommon.TElSSHTunnelConnection Conn)
		{
			bool Result = true;
			if (FOnBeforeOpenShell != null)
				FOnBeforeOpenShell(this, Conn, ref Result);
			return Result;
		}

		protected internal bool DoBeforeOpenCommand(SBSSHCommon.TElSSHTunnelConnection Conn, string Command)
		{
			bool Result = true;
			if (FOnBeforeOpenCommand != null)
				FOnBeforeOpenCommand(this, Conn, Command, ref Result);
			return Result;
		}

		protected internal bool DoBeforeOpenSubsystem(SBSSHCommon.TElSSHTunnelConnection Conn, string Subsystem)
		{
			bool Result = true;
			// The handler receives Subsystem before Conn, which is the reverse of this method's
			// parameter order.
			if (FOnBeforeOpenSubsystem != null)
				FOnBeforeOpenSubsystem(this, Subsystem, Conn, ref Result);
			return Result;
		}

		protected internal bool DoBeforeOpenClientForwarding(string DestHost, int DestPort, string SrcHost, int SrcPort)
		{
			// The client-forwarding and X11 checks default to false, so the request is denied when
			// no handler is assigned.
			bool Result = false;
			if (FOnBeforeOpenClientForwarding != null)
				FOnBeforeOpenClientForwarding(this, DestHost, DestPort, SrcHost, SrcPort, ref Result);
			return Result;
		}

		protected internal bool DoBeforeOpenX11Forwarding(string OrigIP, int OrigPort)
		{
			bool Result = false;
			if (FOnBeforeOpenX11Forwarding != null)
				FOnBeforeOpenX11Forwarding(this, OrigIP, OrigPort, ref Result);
			return Result;
		}

		protected internal bool DoServerForwardingRequest(string Address, int Port, ref int RealPort)
		{
			TElSSHServerForwarding Fwding = null;
			bool Found = false;
			int i = 0;
			int last = 0;
			bool Result = false;
			// With no handler, every server forwarding request is refused.
			if (FOnServerForwardingRequest != null)
			{
				Found = false;
				last = FAllowedServerForwardings.Count - 1;
				for (i = 0; i <= last; i++)
				{
                    if (((FAllowedServerForwardings[i] as TElSSHServerForwarding).Host == Address) && ((FAllowedServerForwardings[i] as TElSSHServerForwarding).Port == Port))
                    {
						Found = true;
						break;
					}
				}
				// A request whose address and port match an entry already in the allowed list is
				// refused without calling the handler.
				if (!Found)
				{
					FOnServerForwardingRequest(this, Address, Port, ref Result, ref RealPort);
					if (Result)
					{
						Fwding = new TElSSHServerForwarding();
						Fwding.Host = Address;
						// The entry stores RealPort as set by the handler, not the requested port.
						// For example, a request for port 0 that the handler binds to 40000 is
						// stored as 40000, so a cancel for port 40000 will match it.
						Fwding.Port = RealPort;
						FAllowedServerForwardings.Add(Fwding);
					}
				}
				else
					Result = false;
			}
			return Result;
		}

		protected internal bool DoX11ForwardingRequest(bool SingleConnection, string AuthProtocol, string AuthCookie, int ScreenNumber)
		{
			bool Result = false;
			if (FOnX11ForwardingRequest != null)
				FOnX11ForwardingRequest(this, SingleConnection, AuthProtocol, AuthCookie, ScreenNumber, ref Result);
			return Result;
		}

		protected internal void DoServerForwardingCancel(string Address, int Port)
		{
			// The handler is told of the cancel whether or not a matching forwarding exists.
			if (FOnServerForwardingCancel != null)
				FOnServerForwardingCancel(this, Address, Port);
			int i = 0;
			TElSSHServerForwarding Fwding = null;
			Fwding = null;
			int last = FAllowedServerForwardings.Count - 1;
			for (i = 0; i <= last; i++)
			{
                if (((FAllowedServerForwardings[i] as TElSSHServerForwarding).Host == Address) && ((FAllowedServerForwardings[i] as TElSSHServerForwarding).Port == Port))
                {
                    Fwding = (FAllowedServerForwardings[i] as TElSSHServerForwarding);
					// Only the first entry matching both address and port is removed, and it is
					// freed afterwards.
					FAllowedServerForwardings.RemoveAt(i);
					break;
				}
			}
			if (Fwding != null)
			{
				{
					object tempObject = Fwding;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Fwding = (TElSSHServerForwarding)(tempObject);
				}
			}
		}

		protected internal void DoSpecialMessageReceived(int Code, byte[] Buffer, int Size)
		{
			if (FOnSpecialMessageReceived != null)
				FOnSpecialMessageReceived(this, Code, Buffer, Size);
		}

		protected internal bool DoTerminalRequest(SBSSHCommon.TElSSHTunnelConnection Conn, SBSSHTerm.TElTerminalInfo TermInfo)
		{
			// The terminal request is allowed by default.
			bool Result = true;
			if (FOnTerminalRequest != null)
				FOnTerminalRequest(this, Conn, TermInfo, ref Result);
			return Result;
		}

		protected internal void DoEnvironmentVariableReceived(SBSSHCommon.TElSSHTunnelConnection Conn, string VarName, string VarValue)
		{
			if (FOnEnvironmentVariableReceived != null)
				FOnEnvironmentVariableReceived(this, Conn, VarName, VarValue);
		}

		/// <summary>
		/// Both tunnel overrides do nothing on the server.
		/// </summary>
		protected internal override void ConnectTunnel(SBSSHCommon.TElCustomSSHTunnel Tunnel, object Data = null, SBSSHCommon.TElCustomSSHTunnelParams Params = null)
		{
		}

		protected internal override void CancelTunnel(SBSSHCommon.TElCustomSSHTunnel Tunnel)
		{
		}

		protected internal bool IsTectiaClient()
		{
			// Each of these three checks is true when its pattern constant occurs anywhere in
			// FClientSoftwareName, because SBPos returns a non-negative position on a match.
			bool Result = SBStrUtils.__Global.SBPos(__Global.SSH_BUFFER_SECURE_SHELL, FClientSoftwareName, 0) >= 0;
			return Result;
		}

		protected internal bool IsWinFIOLClient()
		{
			bool Result = SBStrUtils.__Global.SBPos(__Global.SSH_BUFFER_FSECURE_CLIENT, FClientSoftwareName, 0) >= 0;
			return Result;
		}

		protected internal bool IsDropbearClient()
		{
			bool Result = SBStrUtils.__Global.SBPos(__Global.SSH_BUFFER_DROPBEAR_CLIENT, FClientSoftwareName, 0) >= 0;
			return Result;
		}

		protected internal void FinalizeZlib()
		{
			uint Len = 0; byte[] misc = null;
			// Finalization happens only after zlib has been initialized.
			if (FZlibInitialized)
			{
				try
				{
					// A 64 KB scratch buffer takes any final compressed output, which is then
					// discarded.
					Len = 65536;
					SBUtils.__Global.SetLength(ref misc, (int)(Len));
					SBZlib.__Global.FinalizeCompressionEx(ref FSSH2CompressionCtx, ref misc, ref Len);
					SBZlib.__Global.FinalizeDecompressionEx(ref FSSH2DecompressionCtx);
				}
				finally
				{
					// The flag is cleared in finally, so a failing finalization is not attempted
					// again on a later call.
					FZlibInitialized = false;
					SBUtils.__Global.ReleaseArray(ref misc);
				}
			}
		}
	}
}
