using System;
using SBUtils;
using SBSSLCommon;
using SBSymmetricCrypto;
using SBHashFunction;

namespace SBSSLServer
{
	/// <summary>
	/// The server's record layer: event dispatch, plain and protected records for SSL 3.0 and TLS
	/// 1.0-1.2 (MAC-then-encrypt with block padding and the TLS 1.1+ explicit IV, AEAD with the
	/// implicit salt and explicit sequence-number nonce of RFC 5288, resp. the XOR nonce of RFC 7905),
	/// handshake-message framing with the transcript, the TLS 1.2 key block and the Finished digests.
	/// </summary>
	public partial class TElSSLServer
	{
		/// <summary>Set when the server's ChangeCipherSpec went out: later TLS 1.0-1.2 records are protected.</summary>
		protected internal bool FTLS1OutputActive;
		/// <summary>Set when the client's ChangeCipherSpec came in: later TLS 1.0-1.2 records are opened.</summary>
		protected internal bool FTLS1InputActive;

		// ---- events -------------------------------------------------------------------------

		protected internal virtual void DoSend(byte[] Buffer, int StartIndex, int Count)
		{
			if (Count <= 0)
				return;
			if (FTLS1BatchActive)
			{
				int Old = (FTLS1BatchCache != null) ? FTLS1BatchCache.Length : 0;
				SBUtils.__Global.SetLength(ref FTLS1BatchCache, Old + Count);
				SBUtils.__Global.SBMove(Buffer, StartIndex, FTLS1BatchCache, Old, Count);
				return;
			}
			if (FOnSendEx != null)
				FOnSendEx(this, Buffer, StartIndex, Count);
			else if (FOnSend != null)
				FOnSend(this, SBUtils.__Global.CloneArray(Buffer, StartIndex, Count));
			FTotalBytesSent += Count;
		}

		protected internal virtual void DoReceive(ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;
			if (FOnReceive != null)
			{
				FOnReceive(this, ref Buffer, MaxSize, out Written);
				if (Written > 0)
					FTotalBytesReceived += Written;
			}
		}

		protected internal virtual void DoData(byte[] Buffer, int StartIndex, int Count)
		{
			if (Count <= 0)
				return;
			if (FOnDataEx != null)
				FOnDataEx(this, Buffer, StartIndex, Count);
			else if (FOnData != null)
				FOnData(this, SBUtils.__Global.CloneArray(Buffer, StartIndex, Count));
		}

		protected internal void DoError(int ErrorCode, bool Fatal, bool Remote)
		{
			if (FOnError != null)
				FOnError(this, ErrorCode, Fatal, Remote);
		}

		protected internal virtual void DoCloseConnection(TSBCloseReason CloseReason)
		{
			DTLSStopRetransmissionTimer();
			FActive = false;
			if (FOnCloseConnection != null)
				FOnCloseConnection(this, CloseReason);
		}

		/// <summary>The handshake is done: application data may flow. A renegotiation reports the new ciphers instead.</summary>
		protected internal virtual void DoOpenConnection()
		{
			bool Renegotiated = FActive && FServerState == TSBServerState.ssApplicationDataTransfer;
			FActive = true;
			FServerState = TSBServerState.ssApplicationDataTransfer;
			if (!Renegotiated)
			{
				if (FOnOpenConnection != null)
					FOnOpenConnection(this);
			}
			else if (FOnCiphersNegotiated != null)
				FOnCiphersNegotiated(this);
		}

		/// <summary>Sends an alert (protected once keys are in use), reports the error and closes.</summary>
		protected internal void SSLSendAlertAndClose(int AlertLevel, int AlertDescription, bool Fatal, bool Remote, bool Close)
		{
			try
			{
				if (FVersion == SBSSLConstants.__Global.sbSSL3)
					SSL3SendServerAlert(AlertLevel, AlertDescription);
				else
					TLS1SendServerAlert(AlertLevel, AlertDescription);
			}
			finally
			{
				DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.__Global.ConvertSSLError((byte)AlertDescription)), Fatal, Remote);
				if (Close)
				{
					FError = true;
					DoCloseConnection(TSBCloseReason.crError);
				}
			}
		}

		// ---- cipher state -------------------------------------------------------------------

		protected internal void ResetCryptos()
		{
			FreeRecordCrypto(ref FInputCrypto, ref FInputKeyMaterial);
			FreeRecordCrypto(ref FOutputCrypto, ref FOutputKeyMaterial);
			FTLS1OutputActive = false;
			FTLS1InputActive = false;
		}

		protected internal void ResetPrevCryptos()
		{
			FreeRecordCrypto(ref FPrevInputCrypto, ref FPrevInputKeyMaterial);
			FreeRecordCrypto(ref FPrevOutputCrypto, ref FPrevOutputKeyMaterial);
		}

		/// <summary>DTLS keeps the ciphers of the previous epoch for records still in flight.</summary>
		protected internal void SaveCryptos()
		{
			FPrevInputCrypto = FInputCrypto;
			FPrevOutputCrypto = FOutputCrypto;
			FPrevInputKeyMaterial = FInputKeyMaterial;
			FPrevOutputKeyMaterial = FOutputKeyMaterial;
			FInputCrypto = null;
			FOutputCrypto = null;
			FInputKeyMaterial = null;
			FOutputKeyMaterial = null;
		}

		/// <summary>Drops the deflate contexts of record compression.</summary>
		protected internal void FinalizeZlib()
		{
			FTLS1ZlibOutputCtx = default(SBZlib.TZlibContext);
			FTLS1ZlibInputCtx = default(SBZlib.TZlibContext);
			FZlibInitialized = false;
		}

		/// <summary>Starts a new handshake transcript.</summary>
		protected internal void InitHandshakeBuffer()
		{
			FHandshakeBuffer = SBUtils.__Global.EmptyArray();
			FHandshakeBufferToSecret = SBUtils.__Global.EmptyArray();
			FHandshakeBufferMK = SBUtils.__Global.EmptyArray();
			FHandshakeBufferCHSH = SBUtils.__Global.EmptyArray();
			FHandshakeBufferRes = SBUtils.__Global.EmptyArray();
		}

		/// <summary>Adds a handshake message (header included) to the transcript and the running MD5/SHA-1 hashes.</summary>
		protected internal void AddToHandshakeBuffer(byte[] Buffer, int StartIndex, int Len)
		{
			int Old = (FHandshakeBuffer != null) ? FHandshakeBuffer.Length : 0;
			SBUtils.__Global.SetLength(ref FHandshakeBuffer, Old + Len);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FHandshakeBuffer, Old, Len);
			FHandshakeMD5.Update(Buffer, StartIndex, Len);
			FHandshakeSHA1.Update(Buffer, StartIndex, Len);
		}

		// ---- cipher suites and keys ---------------------------------------------------------

		/// <summary>The suite at position Num of the TLS suite table, with its key-block sizes.</summary>
		protected internal static TSSLCipherSuite TLS1GetCipherSuite(int Num)
		{
			TSSLCipherSuite Result = default(TSSLCipherSuite);
			Result.Index = (short)Num;
			Result.first = __Global.TLS1SuitesFirsts[Num];
			Result.second = __Global.TLS1SuitesSeconds[Num];
			Result.Exportable = __Global.TLS1SuitesExportables[Num];
			Result.EncryptAlgorithm = __Global.TLS1SuitesEncryptions[Num];
			Result.DigestAlgorithm = __Global.TLS1SuitesDigests[Num];
			Result.KeyExchangeAlgorithm = __Global.TLS1SuitesExchanges[Num];
			Result.SignatureAlgorithm = __Global.TLS1SuitesSignatures[Num];
			Result.HashSize = (byte)__Global.TLS1SuitesHashSizes[Num];
			Result.RealHashSize = (byte)__Global.TLS1SuitesRealHashSizes[Num];
			Result.KeySize = (byte)__Global.TLS1SuitesKeySizes[Num];
			Result.IVSize = (byte)__Global.TLS1SuitesIVSizes[Num];
			Result.AEADCipher = TLS1IsAEADCipher(Result.EncryptAlgorithm);
			Result.BlockSize = (byte)((Result.AEADCipher || Result.IVSize == 0) ? 0 : Result.IVSize);
			// RFC 5246 5 / RFC 5289 3.2: SHA-384 suites use it for the PRF, the rest SHA-256
			Result.PRFHashAlgorithm = (Result.DigestAlgorithm == TSBDigestAlgorithm.daSHA384)
				? SBConstants.__Global.SB_ALGORITHM_DGST_SHA384 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			return Result;
		}

		protected internal override int GetTLS1PRFHashAlgorithm()
		{
			int Alg = FTLS1SecureParams.CipherSuite.PRFHashAlgorithm;
			return (Alg != 0 && Alg != SBConstants.__Global.SB_ALGORITHM_UNKNOWN) ? Alg : base.GetTLS1PRFHashAlgorithm();
		}

		/// <summary>
		/// key_block = PRF(master_secret, "key expansion", server_random + client_random), cut into
		/// the client/server MAC keys, write keys and IVs (RFC 5246 6.3); then the record ciphers.
		/// </summary>
		protected internal void TLS1CalculateKeys()
		{
			TSSLCipherSuite Suite = FTLS1SecureParams.CipherSuite;
			int MacLen = Suite.AEADCipher ? 0 : Suite.HashSize;
			int KeyLen = Suite.KeySize;
			int IVLen = Suite.IVSize;
			byte[] Seed = SBUtils.__Global.SBConcatArrays(FTLS1SecureParams.ServerRandom, FTLS1SecureParams.ClientRandom);
			byte[] Block = TLS1PRF(FTLS1SecureParams.MasterSecret, SBStrUtils.__Global.StrToUTF8("key expansion"), Seed, 2 * (MacLen + KeyLen + IVLen));
			int Pos = 0;
			FTLS1SecureParams.ClientWriteMACSecret = SBUtils.__Global.CloneArray(Block, Pos, MacLen); Pos += MacLen;
			FTLS1SecureParams.ServerWriteMACSecret = SBUtils.__Global.CloneArray(Block, Pos, MacLen); Pos += MacLen;
			FTLS1SecureParams.ClientWriteKey = SBUtils.__Global.CloneArray(Block, Pos, KeyLen); Pos += KeyLen;
			FTLS1SecureParams.ServerWriteKey = SBUtils.__Global.CloneArray(Block, Pos, KeyLen); Pos += KeyLen;
			FTLS1SecureParams.ClientWriteIV = SBUtils.__Global.CloneArray(Block, Pos, IVLen); Pos += IVLen;
			FTLS1SecureParams.ServerWriteIV = SBUtils.__Global.CloneArray(Block, Pos, IVLen);
			SBUtils.__Global.ReleaseArray(ref Block);
			if (!Suite.AEADCipher)
			{
				TLS1InitializeKeys();
				return;
			}
			// AEAD ciphers are keyed per record with their nonce (TLS1ProtectRecord / TLS1OpenRecord)
			if (FUseDTLS)
			{
				ResetPrevCryptos();
				SaveCryptos();
			}
			else
				ResetCryptos();
			FInputCrypto = CreateRecordCrypto(Suite, FTLS1SecureParams.ClientWriteKey, null, out FInputKeyMaterial);
			FOutputCrypto = CreateRecordCrypto(Suite, FTLS1SecureParams.ServerWriteKey, null, out FOutputKeyMaterial);
			FTLS1SecureParams.PrevCipherSuite = Suite;
		}

		/// <summary>
		/// verify_data of a TLS Finished (RFC 5246 7.4.9, RFC 2246 7.4.9): PRF(master_secret,
		/// finished_label, Hash(handshake_messages)) with MD5+SHA-1 before TLS 1.2.
		/// </summary>
		protected internal byte[] TLS1CalculateFinishedDigest(TSBEndPoint EndPoint)
		{
			byte[] Hash;
			if (FVersion == SBSSLConstants.__Global.sbTLS12 || (FUseDTLS && FVersion == 16))
				Hash = TElHashFunction.Hash(GetTLS1PRFHashAlgorithm(), FHandshakeBuffer, 0, (FHandshakeBuffer != null) ? FHandshakeBuffer.Length : 0);
			else
			{
				TElHashFunction MD5 = FHandshakeMD5.Clone();
				TElHashFunction SHA = FHandshakeSHA1.Clone();
				Hash = SBUtils.__Global.SBConcatArrays(MD5.Finish(), SHA.Finish());
				object o = MD5; SBUtils.__Global.FreeAndNil(ref o);
				o = SHA; SBUtils.__Global.FreeAndNil(ref o);
			}
			string Lbl = (EndPoint == TSBEndPoint.epClient) ? "client finished" : "server finished";
			return TLS1PRF(FTLS1SecureParams.MasterSecret, SBStrUtils.__Global.StrToUTF8(Lbl), Hash, 12);
		}

		/// <summary>
		/// Installs TLS 1.3 record keys (RFC 8446 7.3): key = HKDF-Expand-Label(secret, "key", "",
		/// key_length), iv = HKDF-Expand-Label(secret, "iv", "", 12), for the inbound (client) and/or
		/// outbound (server) direction; the sequence number of a renewed direction starts at 0.
		/// </summary>
		protected internal void TLS13DeriveApplyEncryptionKeys(int HashAlg, byte[] ClientSecret, byte[] ServerSecret, bool Inbound, bool Outbound)
		{
			if (Inbound)
			{
				TLS13InstallDirection(HashAlg, ClientSecret, out FTLS1SecureParams.ClientWriteKey, out FTLS1SecureParams.ClientWriteIV, ref FInputCrypto, ref FInputKeyMaterial);
				FClientSeqNum = 0;
			}
			if (Outbound)
			{
				TLS13InstallDirection(HashAlg, ServerSecret, out FTLS1SecureParams.ServerWriteKey, out FTLS1SecureParams.ServerWriteIV, ref FOutputCrypto, ref FOutputKeyMaterial);
				FServerSeqNum = 0;
			}
		}

		private void TLS13InstallDirection(int HashAlg, byte[] Secret, out byte[] Key, out byte[] IV, ref TElSymmetricCrypto Crypto, ref TElSymmetricKeyMaterial KeyMaterial)
		{
			TSSLCipherSuite Suite = FTLS1SecureParams.CipherSuite;
			Key = HKDFExpandLabel(HashAlg, Secret, SBStrUtils.__Global.StrToUTF8("key"), SBUtils.__Global.EmptyArray(), Suite.KeySize);
			IV = HKDFExpandLabel(HashAlg, Secret, SBStrUtils.__Global.StrToUTF8("iv"), SBUtils.__Global.EmptyArray(), Suite.IVSize);
			FreeRecordCrypto(ref Crypto, ref KeyMaterial);
			Crypto = CreateRecordCrypto(Suite, Key, null, out KeyMaterial);
		}

		/// <summary>The AEAD cipher object of one record direction (the algorithm ids TLS1InitializeKeys uses).</summary>
		private static TElSymmetricCrypto CreateRecordCrypto(TSSLCipherSuite Suite, byte[] Key, byte[] IV, out TElSymmetricKeyMaterial KeyMaterial)
		{
			int Alg, Mac = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault;
			switch (Suite.EncryptAlgorithm)
			{
				case TSBEncryptAlgorithm.eaAES128GCM: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES128; Mode = TSBSymmetricCryptoMode.cmGCM; break;
				case TSBEncryptAlgorithm.eaAES256GCM: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES256; Mode = TSBSymmetricCryptoMode.cmGCM; break;
				case TSBEncryptAlgorithm.eaCamellia128GCM:
				case TSBEncryptAlgorithm.eaCamellia256GCM: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA; Mode = TSBSymmetricCryptoMode.cmGCM; break;
				case TSBEncryptAlgorithm.eaAES128CCM:
				case TSBEncryptAlgorithm.eaAES128CCM8: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES128; Mode = TSBSymmetricCryptoMode.cmCCM; break;
				case TSBEncryptAlgorithm.eaChaCha20Poly1305:
					Alg = SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20; Mac = SBConstants.__Global.SB_ALGORITHM_MAC_POLY1305;
					Mode = TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305; break;
				default: throw new EElSSLServerError("Not an AEAD cipher");
			}
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			TElSymmetricCrypto Crypto;
			try
			{
				Crypto = Factory.CreateInstance(Alg, Mac, Mode);
			}
			finally
			{
				object o = Factory; SBUtils.__Global.FreeAndNil(ref o);
			}
			KeyMaterial = new TElSymmetricKeyMaterial(null);
			KeyMaterial.Key = Key;
			if (IV != null)
				KeyMaterial.IV = IV;
			Crypto.KeyMaterial = KeyMaterial;
			Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
			return Crypto;
		}

		/// <summary>The TLS HashAlgorithm code (RFC 5246 7.4.1.4.1) of a hash id; 0 if it has none.</summary>
		protected internal static byte gib(int HashAlg)
		{
			return TLSHashFromAlgorithm(HashAlg);
		}

		/// <summary>The hash id of a TLS HashAlgorithm code.</summary>
		protected internal static int gic(int TLSHash)
		{
			return HashAlgorithmFromTLS((byte)TLSHash);
		}

		// ---- sending ------------------------------------------------------------------------

		/// <summary>The record version bytes: TLS 1.3 records carry 3.3, an unnegotiated connection 3.1.</summary>
		private void RecordVersion(out byte Major, out byte Minor)
		{
			if (!FUseDTLS && (FVersion == SBSSLConstants.__Global.sbTLS13 || FSSLVersion.Major == 0))
			{
				Major = 3;
				Minor = (byte)((FVersion == SBSSLConstants.__Global.sbTLS13) ? 3 : 1);
				return;
			}
			Major = FSSLVersion.Major;
			Minor = FSSLVersion.Minor;
		}

		/// <summary>The 8 bytes of the MAC/AAD sequence number; DTLS puts the epoch in the top two.</summary>
		private byte[] SeqNumBytes(long SeqNum, int Epoch)
		{
			byte[] Result = new byte[8];
			for (int i = 0; i < 8; i++)
				Result[7 - i] = (byte)(SeqNum >> (8 * i));
			if (FUseDTLS)
			{
				Result[0] = (byte)(Epoch >> 8);
				Result[1] = (byte)Epoch;
			}
			return Result;
		}

		/// <summary>Sends Len bytes as plain records of the content type, at most FMaxFragmentLength each.</summary>
		protected internal void TLS1SendOnRecordLayer(int ContentType, byte[] Buffer, int StartIndex, int Len, int Epoch)
		{
			byte Major, Minor;
			RecordVersion(out Major, out Minor);
			int HdrLen = FUseDTLS ? 13 : 5;
			int Frag = (FMaxFragmentLength > 0) ? FMaxFragmentLength : 16384;
			do
			{
				int Part = Math.Min(Len, Frag);
				byte[] Rec = new byte[HdrLen + Part];
				Rec[0] = (byte)ContentType;
				Rec[1] = Major;
				Rec[2] = Minor;
				if (FUseDTLS)
				{
					bool Current = Epoch == FTLS1ServerEpoch;
					byte[] Seq = SeqNumBytes(Current ? FServerSeqNum : FPrevServerSeqNum, Epoch);
					SBUtils.__Global.SBMove(Seq, 0, Rec, 3, 8);
				}
				Rec[HdrLen - 2] = (byte)(Part >> 8);
				Rec[HdrLen - 1] = (byte)Part;
				SBUtils.__Global.SBMove(Buffer, StartIndex, Rec, HdrLen, Part);
				DoSend(Rec, 0, Rec.Length);
				if (!FUseDTLS || Epoch == FTLS1ServerEpoch)
					FServerSeqNum++;
				else
					FPrevServerSeqNum++;
				StartIndex += Part;
				Len -= Part;
			}
			while (Len > 0);
			if (ContentType == 20 && !FUseDTLS)
				FTLS1OutputActive = true;
		}

		protected internal override void TLS1SendDataOnRecordLayer(TSSL3ContentType ContentType, byte[] Buffer, int StartIndex, int Len, int Epoch, bool Encrypted)
		{
			int Type = __Global.SSL3ContentTypes[(int)ContentType];
			if (Encrypted)
				TLS1SendEncrypted(Type, Buffer, StartIndex, Len, Epoch);
			else
				TLS1SendOnRecordLayer(Type, Buffer, StartIndex, Len, Epoch);
		}

		protected internal override void DTLSResetSequenceNumber(bool Own)
		{
			if (Own)
			{
				FPrevServerSeqNum = FServerSeqNum;
				FServerSeqNum = 0;
			}
			else
				FClientSeqNum = 0;
		}

		/// <summary>
		/// Frames a handshake message (type, 24-bit length; DTLS adds message_seq, fragment offset
		/// and length), adds it to the transcript and sends it: TLS 1.3 protected once the
		/// handshake keys are installed, TLS 1.0-1.2 protected after our ChangeCipherSpec or during
		/// a secure renegotiation, otherwise plain.
		/// </summary>
		protected internal void TLS1SendOnHandshakeLayer(int HandshakeType, byte[] Buffer, int StartIndex, int Len)
		{
			int HdrLen = FUseDTLS ? 12 : 4;
			byte[] Msg = new byte[HdrLen + Len];
			Msg[0] = (byte)HandshakeType;
			Msg[1] = (byte)(Len >> 16);
			Msg[2] = (byte)(Len >> 8);
			Msg[3] = (byte)Len;
			if (FUseDTLS)
			{
				Msg[4] = (byte)(FDTLSHandshakeMessageSeq >> 8);
				Msg[5] = (byte)FDTLSHandshakeMessageSeq;
				Msg[9] = Msg[1];
				Msg[10] = Msg[2];
				Msg[11] = Msg[3];
				DTLSIncHandshakeMessageSeq();
			}
			SBUtils.__Global.SBMove(Buffer, StartIndex, Msg, HdrLen, Len);
			// the HelloRequest is not part of the transcript (RFC 5246 7.4.1.1)
			if (HandshakeType != 0)
				AddToHandshakeBuffer(Msg, 0, Msg.Length);
			if (FVersion == SBSSLConstants.__Global.sbTLS13 && !FUseDTLS)
			{
				if (FOutputCrypto != null && HandshakeType != 2)
					TLS13SendEncrypted(22, Msg, 0, Msg.Length);
				else
					TLS1SendOnRecordLayer(22, Msg, 0, Msg.Length, 0);
				return;
			}
			bool Protect = FTLS1OutputActive || FSecureHandshake;
			if (FUseDTLS)
				FDTLSFlight.Add(new TElDTLSFlightItem(TSSL3ContentType.ctHandshake, SBUtils.__Global.EmptyArray(), 0, 0, Msg, 0, Msg.Length, FTLS1ServerEpoch));
			if (Protect)
				TLS1SendEncrypted(22, Msg, 0, Msg.Length, FTLS1ServerEpoch);
			else
				TLS1SendOnRecordLayer(22, Msg, 0, Msg.Length, FTLS1ServerEpoch);
		}

		/// <summary>Protects one TLS 1.0-1.2 record body (RFC 5246 6.2.3) under the output cipher.</summary>
		protected internal byte[] TLS1ProtectRecord(int ContentType, byte[] Buffer, int StartIndex, int Len, long SeqNum, int Epoch, TElSymmetricCrypto Enc)
		{
			TSSLCipherSuite Suite = FTLS1SecureParams.CipherSuite;
			byte Major, Minor;
			RecordVersion(out Major, out Minor);
			byte[] SeqBytes = SeqNumBytes(SeqNum, Epoch);
			if (Suite.AEADCipher)
			{
				byte[] Aad = SBUtils.__Global.SBConcatArrays(SeqBytes, new byte[] { (byte)ContentType, Major, Minor, (byte)(Len >> 8), (byte)Len });
				int Explicit;
				byte[] Nonce = TLS1AEADNonce(Suite.EncryptAlgorithm, FTLS1SecureParams.ServerWriteIV, SeqBytes, out Explicit);
				byte[] Sealed = TLS1AEADSeal(Enc, Suite.EncryptAlgorithm, Nonce, Aad, Buffer, StartIndex, Len);
				return SBUtils.__Global.SBConcatArrays(SBUtils.__Global.CloneArray(SeqBytes, 0, Explicit), Sealed);
			}
			byte[] Mac = (Suite.HashSize > 0)
				? TLS1RecordMAC(FTLS1SecureParams.ServerWriteMACSecret, Suite.DigestAlgorithm, SeqBytes, (byte)ContentType, Major, Minor, Buffer, StartIndex, Len)
				: SBUtils.__Global.EmptyArray();
			int BlockSize = Suite.BlockSize;
			byte[] Plain = TLS1MACThenPad(Buffer, StartIndex, Len, Mac, BlockSize, (BlockSize > 0 && FVersion != SBSSLConstants.__Global.sbTLS1) ? BlockSize : 0);
			if (Suite.EncryptAlgorithm == TSBEncryptAlgorithm.eaNULL || Enc == null)
				return Plain;
			byte[] Result = new byte[Plain.Length + 16];
			int OutLen = Result.Length;
			Enc.EncryptUpdate(Plain, 0, Plain.Length, ref Result, 0, ref OutLen);
			SBUtils.__Global.SetLength(ref Result, OutLen);
			return Result;
		}

		/// <summary>Sends Len bytes as protected TLS 1.0-1.2 / DTLS records, fragmented by FMaxFragmentLength.</summary>
		protected internal void TLS1SendEncrypted(int ContentType, byte[] Buffer, int StartIndex, int Len, int Epoch)
		{
			int Frag = (FMaxFragmentLength > 0) ? FMaxFragmentLength : 16384;
			do
			{
				int Part = Math.Min(Len, Frag);
				bool Current = !FUseDTLS || Epoch == FTLS1ServerEpoch;
				TElSymmetricCrypto Enc = (Current || FPrevOutputCrypto == null) ? FOutputCrypto : FPrevOutputCrypto;
				long Seq = Current ? FServerSeqNum : FPrevServerSeqNum;
				byte[] Body = TLS1ProtectRecord(ContentType, Buffer, StartIndex, Part, Seq, Epoch, Enc);
				// the plain-record sender numbers the record
				bool Active = FTLS1OutputActive;
				int SavedMax = FMaxFragmentLength;
				FMaxFragmentLength = Math.Max(Body.Length, 1);
				try
				{
					TLS1SendOnRecordLayer(ContentType, Body, 0, Body.Length, Epoch);
				}
				finally
				{
					FMaxFragmentLength = SavedMax;
					FTLS1OutputActive = Active || ContentType == 20;
				}
				StartIndex += Part;
				Len -= Part;
			}
			while (Len > 0);
		}

		/// <summary>Application data out, protected by the negotiated version's record layer.</summary>
		protected internal void SendBlock(byte[] Buffer, int StartIndex, int Size)
		{
			if (FVersion == SBSSLConstants.__Global.sbSSL3)
				SSL3SendEncrypted(23, Buffer, StartIndex, Size);
			else if (FVersion == SBSSLConstants.__Global.sbTLS13 && !FUseDTLS)
				TLS13SendEncrypted(23, Buffer, StartIndex, Size);
			else
				TLS1SendEncrypted(23, Buffer, StartIndex, Size, FTLS1ServerEpoch);
		}

		// ---- SSL 3.0 ------------------------------------------------------------------------

		protected internal void SSL3SendOnRecordLayer(int ContentType, byte[] Buffer, int StartIndex, int Size)
		{
			SSL3SendOnRecordLayer(ContentType, Buffer, StartIndex, Size, null, 0, 0);
		}

		/// <summary>One SSL 3.0 record of version 3.0 holding Buffer followed by the MAC (NULL cipher).</summary>
		protected internal void SSL3SendOnRecordLayer(int ContentType, byte[] Buffer, int StartIndex, int Size, byte[] MAC, int MACStartIndex, int MACSize)
		{
			byte[] Rec = new byte[5 + Size + MACSize];
			Rec[0] = (byte)ContentType;
			Rec[1] = 3;
			Rec[2] = 0;
			Rec[3] = (byte)((Size + MACSize) >> 8);
			Rec[4] = (byte)(Size + MACSize);
			SBUtils.__Global.SBMove(Buffer, StartIndex, Rec, 5, Size);
			if (MACSize > 0)
				SBUtils.__Global.SBMove(MAC, MACStartIndex, Rec, 5 + Size, MACSize);
			DoSend(Rec, 0, Rec.Length);
			FServerSeqNum++;
			if (ContentType == 20)
				FTLS1OutputActive = true;
		}

		/// <summary>An SSL 3.0 handshake message, added to the transcript; protected after our ChangeCipherSpec.</summary>
		protected internal void SSL3SendOnHandshakeLayer(int HandshakeType, byte[] Buffer, int StartIndex, int Size)
		{
			byte[] Msg = new byte[4 + Size];
			Msg[0] = (byte)HandshakeType;
			Msg[1] = (byte)(Size >> 16);
			Msg[2] = (byte)(Size >> 8);
			Msg[3] = (byte)Size;
			SBUtils.__Global.SBMove(Buffer, StartIndex, Msg, 4, Size);
			if (HandshakeType != 0)
				AddToHandshakeBuffer(Msg, 0, Msg.Length);
			if (FTLS1OutputActive || FSecureHandshake)
				SSL3SendEncrypted(22, Msg, 0, Msg.Length);
			else
				SSL3SendOnRecordLayer(22, Msg, 0, Msg.Length);
		}

		/// <summary>The distinguished names of the acceptable client-certificate issuers (RFC 5246 7.4.4), written at Offset with a two-byte list length; Size is the room in, the bytes written out.</summary>
		protected internal void SaveCANames(ref byte[] Buffer, int Offset, ref int Size)
		{
			int Room = Size;
			int Pos = Offset + 2;
			if (FClientCertStorage != null)
			{
				for (int i = 0; i < FClientCertStorage.Count; i++)
				{
					byte[] DN = FClientCertStorage[i].WriteSubject();
					int L = (DN != null) ? DN.Length : 0;
					if (L == 0 || Pos + 2 + L - Offset > Room)
						continue;
					Buffer[Pos] = (byte)(L >> 8);
					Buffer[Pos + 1] = (byte)L;
					SBUtils.__Global.SBMove(DN, 0, Buffer, Pos + 2, L);
					Pos += 2 + L;
				}
			}
			int ListLen = Pos - Offset - 2;
			Buffer[Offset] = (byte)(ListLen >> 8);
			Buffer[Offset + 1] = (byte)ListLen;
			Size = Pos - Offset;
		}
	}
}
