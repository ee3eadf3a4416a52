using System;
using SBSSLCommon;
using SBSSLConstants;
using SBSymmetricCrypto;
using SBHashFunction;

namespace SBSSLClient
{
	/// <summary>
	/// The TLS 1.0-1.3 send side of the client: alerts, the handshake and change-cipher-spec layers,
	/// record protection (RFC 5246 6.2.3, RFC 8446 5.2), key derivation (RFC 5246 6.3 and 8.1,
	/// RFC 7627) and the Finished verify data (RFC 5246 7.4.9).
	/// </summary>
	public partial class TElSSLClient
	{
		protected internal const int SB_ALGORITHM_DGST_SHA1 = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;

		protected internal const int SB_ALGORITHM_DGST_MD5 = SBConstants.__Global.SB_ALGORITHM_DGST_MD5;

		protected internal static byte[] EmptyArray()
		{
			return SBUtils.__Global.EmptyArray();
		}

		protected internal static byte[] BytesOfString(string S)
		{
			return SBUtils.__Global.BytesOfString(S);
		}

		protected internal static int ConvertAlertDescriptionToErrorCode(TSBAlertDescription Alert)
		{
			return SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(Alert);
		}

		protected internal static void SBMove(byte[] Src, int SrcIndex, byte[] Dst, int DstIndex, int Count)
		{
			SBUtils.__Global.SBMove(Src, SrcIndex, Dst, DstIndex, Count);
		}

		protected internal static void SetLength(ref byte[] Arr, int Len)
		{
			SBUtils.__Global.SetLength(ref Arr, Len);
		}

		protected internal static void ReleaseArray(ref byte[] Arr)
		{
			SBUtils.__Global.ReleaseArray(ref Arr);
		}

		protected internal static byte[] CloneArray(byte[] Arr, int Index, int Len)
		{
			return SBUtils.__Global.CloneArray(Arr, Index, Len);
		}

		/// <summary>The TLS 1.2 HashAlgorithm code of a hash (RFC 5246 7.4.1.4.1); 0 (none) for others.</summary>
		protected internal static int gop(int HashAlg)
		{
			switch (HashAlg)
			{
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD5: return 1;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1: return 2;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA224: return 3;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA256: return 4;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384: return 5;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512: return 6;
				default: return 0;
			}
		}

		/// <summary>The TLS 1.2 PRF hash is the one the negotiated suite names.</summary>
		protected internal override int GetTLS1PRFHashAlgorithm()
		{
			if (FTLS1CurrentCipherSuite.PRFHashAlgorithm != 0)
				return FTLS1CurrentCipherSuite.PRFHashAlgorithm;
			return base.GetTLS1PRFHashAlgorithm();
		}

		/// <summary>Whether records the client sends are protected by the negotiated keys.</summary>
		protected internal bool TLS1OutputEncrypted()
		{
			return FTLS1State == TSSL3State.st3ClientChangeCipherSpecSent || FTLS1State == TSSL3State.st3FinishedSent
				|| FTLS1State == TSSL3State.st3ServerChangeCipherSpecReceived || FTLS1State == TSSL3State.st3ServerFinishedReceived
				|| FTLS1State == TSSL3State.st3EncryptedDataTransfer || FSecureHandshake;
		}

		/// <summary>Whether write keys are in place: a cipher, or (null-cipher suites) a MAC secret.</summary>
		protected internal bool TLS1WriteKeysActive()
		{
			return FOutputCrypto != null || (FTLS1ClientWriteMACSecret != null && FTLS1ClientWriteMACSecret.Length > 0);
		}

		/// <summary>Sends an alert with the record layer of the negotiated version.</summary>
		protected internal void SSLSendAlert(TSBAlertLevel AlertLevel, TSBAlertDescription AlertDescription)
		{
			if (FVersion == SBSSLConstants.__Global.sbSSL2)
				SSL2SendAlert(AlertDescription);
			else if (FVersion == SBSSLConstants.__Global.sbSSL3)
				SSL3SendAlert(AlertLevel, AlertDescription);
			else
				TLS1SendAlert(AlertLevel, AlertDescription);
		}

		/// <summary>
		/// Sends a TLS alert (level, description; RFC 5246 7.2). It is protected once the client's
		/// keys are in use; a warning close_notify also closes the connection.
		/// </summary>
		protected internal void TLS1SendAlert(TSBAlertLevel AlertLevel, TSBAlertDescription AlertDescription)
		{
			byte[] Alert = new byte[2];
			Alert[0] = (byte)(AlertLevel == TSBAlertLevel.alWarning ? 1 : 2);
			Alert[1] = SBSSLCommon.__Global.ConvertAlertDescriptionToSSLError(AlertDescription);
			if (FVersion == SBSSLConstants.__Global.sbTLS13 && FOutputCrypto != null)
				TLS13SendEncrypted(TSSL3ContentType.ctAlert, Alert, 0, 2);
			else if (TLS1OutputEncrypted() && TLS1WriteKeysActive())
				TLS1SendEncrypted(TSSL3ContentType.ctAlert, Alert, 0, 2, FTLS1ClientEpoch);
			else
				TLS1SendOnRecordLayer(TSSL3ContentType.ctAlert, Alert, 0, 2, FTLS1ClientEpoch);
			if (AlertLevel == TSBAlertLevel.alWarning && AlertDescription == TSBAlertDescription.adCloseNotify)
				DoCloseConnection(SBUtils.TSBCloseReason.crClose);
		}

		/// <summary>
		/// Sends one handshake message: type, 24-bit length (DTLS adds message_seq, fragment offset
		/// and fragment length, RFC 6347 4.2.2) and the body; header and body go into the transcript.
		/// </summary>
		protected internal void TLS1SendOnHandshakeLayer(TSSL3HandshakeType HandshakeType, byte[] Buffer, int StartIndex, int Len)
		{
			int HdrLen = FUseDTLS ? 12 : 4;
			byte[] Msg = new byte[HdrLen + Len];
			Msg[0] = __Global.SSL3HandshakeTypes[(int)HandshakeType];
			Msg[1] = (byte)(Len >> 16);
			Msg[2] = (byte)(Len >> 8);
			Msg[3] = (byte)Len;
			if (FUseDTLS)
			{
				Msg[4] = (byte)(FDTLSHandshakeMessageSeq >> 8);
				Msg[5] = (byte)FDTLSHandshakeMessageSeq;
				// fragment_offset stays 0, fragment_length is the whole body
				Msg[9] = (byte)(Len >> 16);
				Msg[10] = (byte)(Len >> 8);
				Msg[11] = (byte)Len;
				DTLSIncHandshakeMessageSeq();
			}
			SBUtils.__Global.SBMove(Buffer, StartIndex, Msg, HdrLen, Len);
			SSL3AddToHash(Msg, 0, Msg.Length);
			if (FVersion == SBSSLConstants.__Global.sbTLS13 && FOutputCrypto != null)
				TLS13SendEncrypted(TSSL3ContentType.ctHandshake, Msg, 0, Msg.Length);
			else if (TLS1OutputEncrypted() && TLS1WriteKeysActive())
				TLS1SendEncrypted(TSSL3ContentType.ctHandshake, Msg, 0, Msg.Length, FTLS1ClientEpoch);
			else
				TLS1SendOnRecordLayer(TSSL3ContentType.ctHandshake, Msg, 0, Msg.Length, FTLS1ClientEpoch);
		}

		/// <summary>
		/// Sends ChangeCipherSpec (RFC 5246 7.1) and makes the pending write state current: the
		/// sequence number restarts at 0 and a DTLS epoch moves on.
		/// </summary>
		protected internal void TLS1SendOnChangeCipherSpecLayer()
		{
			byte[] Ccs = new byte[] { 1 };
			if (FSecureHandshake && TLS1WriteKeysActive())
				TLS1SendEncrypted(TSSL3ContentType.ctChangeCipherSpec, Ccs, 0, 1, FTLS1ClientEpoch);
			else
				TLS1SendOnRecordLayer(TSSL3ContentType.ctChangeCipherSpec, Ccs, 0, 1, FTLS1ClientEpoch);
			FTLS1State = TSSL3State.st3ClientChangeCipherSpecSent;
			if (FUseDTLS)
			{
				FTLS1PrevClientSeqNum = FTLS1ClientSeqNum;
				FTLS1ClientEpoch++;
			}
			FTLS1ClientSeqNum = 0;
		}

		/// <summary>Sends data split into records of at most FMaxFragmentLength bytes.</summary>
		protected internal void TLS1SendFragmented(TSSL3ContentType ContentType, byte[] Buffer1, int StartIndex1, int Len1,
			byte[] Buffer2, int StartIndex2, int Len2, byte[] Buffer3, int StartIndex3, int Len3, bool Encrypted, int Epoch)
		{
			byte[] All = new byte[Len1 + Len2 + Len3];
			SBUtils.__Global.SBMove(Buffer1, StartIndex1, All, 0, Len1);
			SBUtils.__Global.SBMove(Buffer2, StartIndex2, All, Len1, Len2);
			SBUtils.__Global.SBMove(Buffer3, StartIndex3, All, Len1 + Len2, Len3);
			int Max = FMaxFragmentLength > 0 ? FMaxFragmentLength : 16384;
			int Index = 0;
			do
			{
				int Size = Math.Min(Max, All.Length - Index);
				if (Encrypted)
					TLS1SendEncrypted(ContentType, All, Index, Size, Epoch);
				else
				{
					// one record per piece, written as the record layer writes it
					int HdrLen = FUseDTLS ? 13 : 5;
					long SeqNum = (!FUseDTLS || Epoch == FTLS1ClientEpoch) ? FTLS1ClientSeqNum : FTLS1PrevClientSeqNum;
					byte[] Rec = TLS1MakeRecordHeader(ContentType, Size, Epoch, SeqNum);
					SBUtils.__Global.SetLength(ref Rec, HdrLen + Size);
					SBUtils.__Global.SBMove(All, Index, Rec, HdrLen, Size);
					DoSend(Rec, 0, Rec.Length);
					if (!FUseDTLS || Epoch == FTLS1ClientEpoch)
						FTLS1ClientSeqNum++;
					else
						FTLS1PrevClientSeqNum++;
				}
				Index += Size;
			}
			while (Index < All.Length);
		}

		/// <summary>A record header: type, version, (DTLS: epoch and 48-bit sequence number), length.</summary>
		protected internal byte[] TLS1MakeRecordHeader(TSSL3ContentType ContentType, int Len, int Epoch, long SeqNum)
		{
			byte[] Hdr = new byte[FUseDTLS ? 13 : 5];
			Hdr[0] = __Global.SSL3ContentTypes[(int)ContentType];
			Hdr[1] = FSSLVersion.Major;
			Hdr[2] = FUseDTLS ? FSSLVersion.Minor : (byte)PickMinorVersionNumberForTLS13();
			int i = 3;
			if (FUseDTLS)
			{
				Hdr[3] = (byte)(Epoch >> 8);
				Hdr[4] = (byte)Epoch;
				for (int j = 0; j < 6; j++)
					Hdr[5 + j] = (byte)(SeqNum >> (40 - 8 * j));
				i = 11;
			}
			Hdr[i] = (byte)(Len >> 8);
			Hdr[i + 1] = (byte)Len;
			return Hdr;
		}

		/// <summary>
		/// The 8 bytes of the record sequence number in MAC and AEAD input: the 64-bit counter, or
		/// for DTLS the epoch and the 48-bit counter (RFC 6347 4.1.2.1).
		/// </summary>
		protected internal byte[] TLS1SeqNumBytes(long SeqNum, int Epoch)
		{
			byte[] Result = new byte[8];
			for (int j = 0; j < 8; j++)
				Result[j] = (byte)(SeqNum >> (56 - 8 * j));
			if (FUseDTLS)
			{
				Result[0] = (byte)(Epoch >> 8);
				Result[1] = (byte)Epoch;
			}
			return Result;
		}

		/// <summary>
		/// Protects one TLS 1.0-1.2 record and sends it: MAC-then-encrypt with block padding (TLS 1.1
		/// and later put a random explicit IV block first) for block and stream ciphers, or AEAD
		/// with the 4-byte implicit salt and the sequence number as the explicit nonce (RFC 5288 3),
		/// resp. the IV XOR the sequence number for ChaCha20-Poly1305 (RFC 7905 2).
		/// </summary>
		protected internal void TLS1SendEncrypted(TSSL3ContentType ContentType, byte[] Buffer, int StartIndex, int Len, int Epoch)
		{
			if (Len > FMaxFragmentLength && FMaxFragmentLength > 0)
			{
				TLS1SendFragmented(ContentType, Buffer, StartIndex, Len, SBUtils.__Global.EmptyArray(), 0, 0, SBUtils.__Global.EmptyArray(), 0, 0, true, Epoch);
				return;
			}
			long SeqNum = (!FUseDTLS || Epoch == FTLS1ClientEpoch) ? FTLS1ClientSeqNum : FTLS1PrevClientSeqNum;
			byte[] SeqBytes = TLS1SeqNumBytes(SeqNum, Epoch);
			byte Type = __Global.SSL3ContentTypes[(int)ContentType];
			TSSL3CipherSuite Suite = FTLS1CurrentCipherSuite;
			byte[] Record;
			if (TLS1IsAEADCipher(Suite.EncryptAlgorithm))
			{
				byte[] Aad = new byte[13];
				SBUtils.__Global.SBMove(SeqBytes, 0, Aad, 0, 8);
				Aad[8] = Type;
				Aad[9] = FSSLVersion.Major;
				Aad[10] = FSSLVersion.Minor;
				Aad[11] = (byte)(Len >> 8);
				Aad[12] = (byte)Len;
				int Explicit;
				byte[] Nonce = TLS1AEADNonce(Suite.EncryptAlgorithm, FTLS1ClientWriteIV, SeqBytes, out Explicit);
				byte[] Sealed = TLS1SealAEAD(Nonce, Aad, Buffer, StartIndex, Len);
				Record = new byte[Explicit + Sealed.Length];
				SBUtils.__Global.SBMove(SeqBytes, 0, Record, 0, Explicit);
				SBUtils.__Global.SBMove(Sealed, 0, Record, Explicit, Sealed.Length);
			}
			else
			{
				byte[] Mac = (Suite.HashSize > 0)
					? TLS1RecordMAC(FTLS1ClientWriteMACSecret, Suite.DigestAlgorithm, SeqBytes, Type, FSSLVersion.Major, FSSLVersion.Minor, Buffer, StartIndex, Len)
					: SBUtils.__Global.EmptyArray();
				bool Block = FOutputCrypto != null && !FOutputCrypto.IsStreamCipher;
				int BlockSize = Block ? FOutputCrypto.BlockSize : 0;
				int IVLen = (Block && FVersion != SBSSLConstants.__Global.sbTLS1) ? BlockSize : 0;
				byte[] Plain = TLS1MACThenPad(Buffer, StartIndex, Len, Mac, BlockSize, IVLen);
				if (FOutputCrypto == null)
					Record = Plain;
				else
				{
					Record = new byte[Plain.Length + BlockSize];
					int OutLen = Record.Length;
					FOutputCrypto.EncryptUpdate(Plain, 0, Plain.Length, ref Record, 0, ref OutLen);
					SBUtils.__Global.SetLength(ref Record, OutLen);
				}
			}
			TLS1SendOnRecordLayer(ContentType, Record, 0, Record.Length, Epoch);
		}

		/// <summary>AEAD encryption of one record with the output cipher: ciphertext followed by the tag.</summary>
		protected internal byte[] TLS1SealAEAD(byte[] Nonce, byte[] Aad, byte[] Buffer, int StartIndex, int Len)
		{
			FOutputCrypto.Nonce = Nonce;
			if (Suite_IsCCM())
			{
				FOutputCrypto.AssociatedDataSize = Aad.Length;
				FOutputCrypto.PayloadSize = Len;
			}
			FOutputCrypto.InitializeEncryption();
			byte[] Out = new byte[Len + 64];
			int Index = 0;
			FOutputCrypto.AssociatedData = true;
			byte[] Tmp = new byte[1];
			int TmpLen = 1;
			FOutputCrypto.EncryptUpdate(Aad, 0, Aad.Length, ref Tmp, 0, ref TmpLen);
			FOutputCrypto.AssociatedData = false;
			int OutLen = Out.Length;
			FOutputCrypto.EncryptUpdate(Buffer ?? new byte[0], StartIndex, Len, ref Out, 0, ref OutLen);
			Index = OutLen;
			OutLen = Out.Length - Index;
			FOutputCrypto.FinalizeEncryption(ref Out, Index, ref OutLen);
			SBUtils.__Global.SetLength(ref Out, Index + OutLen);
			return Out;
		}

		private bool Suite_IsCCM()
		{
			return FTLS1CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM
				|| FTLS1CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8;
		}

		/// <summary>
		/// A TLS 1.3 record (RFC 8446 5.2): TLSInnerPlaintext (content, type) sealed under the
		/// per-record nonce (write IV XOR padded sequence number) with the outer header as
		/// additional data; the outer type is application_data and the version 0x0303.
		/// </summary>
		protected internal void TLS13SendEncrypted(TSSL3ContentType ContentType, byte[] Buffer, int StartIndex, int Len)
		{
			byte[] Inner = new byte[Len + 1];
			SBUtils.__Global.SBMove(Buffer, StartIndex, Inner, 0, Len);
			Inner[Len] = __Global.SSL3ContentTypes[(int)ContentType];
			int TagLen = FTLS1CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8 ? 8 : 16;
			int OuterLen = Inner.Length + TagLen;
			byte[] Aad = new byte[] { 23, 3, 3, (byte)(OuterLen >> 8), (byte)OuterLen };
			byte[] Nonce = SBUtils.__Global.CloneArray(FTLS1ClientWriteIV, 0, 12);
			for (int j = 0; j < 8; j++)
				Nonce[4 + j] ^= (byte)(FTLS1ClientSeqNum >> (56 - 8 * j));
			byte[] Sealed = TLS1SealAEAD(Nonce, Aad, Inner, 0, Inner.Length);
			byte[] Rec = new byte[5 + Sealed.Length];
			Rec[0] = 23;
			Rec[1] = 3;
			Rec[2] = 3;
			Rec[3] = (byte)(Sealed.Length >> 8);
			Rec[4] = (byte)Sealed.Length;
			SBUtils.__Global.SBMove(Sealed, 0, Rec, 5, Sealed.Length);
			DoSend(Rec, 0, Rec.Length);
			FTLS1ClientSeqNum++;
		}

		/// <summary>
		/// Derives the client write key and IV from ClientSecret (RFC 8446 7.3) and builds the
		/// outbound cipher from them; the TLS 1.3 sequence number restarts at 0.
		/// </summary>
		protected internal void TLS13DeriveApplyClientEncryptionKeys(int HashAlg, byte[] ClientSecret)
		{
			FTLS1ClientWriteKey = HKDFExpandLabel(HashAlg, ClientSecret, SBStrUtils.__Global.StrToUTF8("key"), SBUtils.__Global.EmptyArray(), FTLS1CurrentCipherSuite.KeySize);
			FTLS1ClientWriteIV = HKDFExpandLabel(HashAlg, ClientSecret, SBStrUtils.__Global.StrToUTF8("iv"), SBUtils.__Global.EmptyArray(), FTLS1CurrentCipherSuite.IVSize);
			TLS1InstallOutputCipher(FTLS1ClientWriteKey, null);
			FTLS1ClientSeqNum = 0;
		}

		/// <summary>
		/// Builds the outbound cipher of the current suite: CBC (with IV) or stream for TLS 1.0-1.2
		/// MAC-then-encrypt, GCM/CCM/ChaCha20-Poly1305 for AEAD (nonces are set per record).
		/// </summary>
		protected internal void TLS1InstallOutputCipher(byte[] Key, byte[] IV)
		{
			InstallOutputCipher(FTLS1CurrentCipherSuite, Key, IV);
		}

		protected internal void InstallOutputCipher(TSSL3CipherSuite Suite, byte[] Key, byte[] IV)
		{
			int Alg;
			int MacAlg = 32767;
			TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmCBC;
			switch (Suite.EncryptAlgorithm)
			{
				case TSBEncryptAlgorithm.eaNULL:
					ResetOutputCipher();
					return;
				case TSBEncryptAlgorithm.eaRC4: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_RC4; Mode = TSBSymmetricCryptoMode.cmDefault; break;
				case TSBEncryptAlgorithm.eaRC2: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_RC2; break;
				case TSBEncryptAlgorithm.eaDES: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_DES; break;
				case TSBEncryptAlgorithm.ea3DES: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_3DES; break;
				case TSBEncryptAlgorithm.eaAES128: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES128; break;
				case TSBEncryptAlgorithm.eaAES256: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES256; break;
				case TSBEncryptAlgorithm.eaCamellia128: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA128; break;
				case TSBEncryptAlgorithm.eaCamellia256: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA256; break;
				case TSBEncryptAlgorithm.eaSeed: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_SEED; break;
				case TSBEncryptAlgorithm.eaAES128GCM: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES128; Mode = TSBSymmetricCryptoMode.cmGCM; break;
				case TSBEncryptAlgorithm.eaAES256GCM: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES256; Mode = TSBSymmetricCryptoMode.cmGCM; break;
				case TSBEncryptAlgorithm.eaCamellia128GCM: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA128; Mode = TSBSymmetricCryptoMode.cmGCM; break;
				case TSBEncryptAlgorithm.eaCamellia256GCM: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA256; Mode = TSBSymmetricCryptoMode.cmGCM; break;
				case TSBEncryptAlgorithm.eaAES128CCM:
				case TSBEncryptAlgorithm.eaAES128CCM8: Alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES128; Mode = TSBSymmetricCryptoMode.cmCCM; break;
				case TSBEncryptAlgorithm.eaChaCha20Poly1305:
					Alg = SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20; MacAlg = SBConstants.__Global.SB_ALGORITHM_MAC_POLY1305;
					Mode = TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305; break;
				default:
					throw new EElSSLError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), "Unsupported cipher");
			}
			ResetOutputCipher();
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			try
			{
				FOutputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				FOutputCrypto = (MacAlg != 32767) ? Factory.CreateInstance(Alg, MacAlg, Mode) : Factory.CreateInstance(Alg, Mode);
				if (FOutputCrypto == null)
					throw new EElSSLError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), "Unsupported cipher");
				FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
				FOutputKeyMaterial.Key = Key;
				if (IV != null && Mode == TSBSymmetricCryptoMode.cmCBC)
					FOutputKeyMaterial.IV = IV;
				FOutputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
				if (Mode == TSBSymmetricCryptoMode.cmCCM)
					FOutputCrypto.TagSize = Suite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8 ? 8 : 16;
				else if (Mode == TSBSymmetricCryptoMode.cmGCM)
					FOutputCrypto.TagSize = 16;
				if (Mode != TSBSymmetricCryptoMode.cmGCM && Mode != TSBSymmetricCryptoMode.cmCCM && Mode != TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
					FOutputCrypto.InitializeEncryption();
			}
			finally
			{
				object o = Factory;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		private void ResetOutputCipher()
		{
			object o = FOutputCrypto;
			SBUtils.__Global.FreeAndNil(ref o);
			FOutputCrypto = null;
			o = FOutputKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref o);
			FOutputKeyMaterial = null;
		}

		/// <summary>Frees the current and previous record ciphers of both directions.</summary>
		protected internal void ResetCryptos()
		{
			ResetOutputCipher();
			object o = FInputCrypto;
			SBUtils.__Global.FreeAndNil(ref o);
			FInputCrypto = null;
			o = FInputKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref o);
			FInputKeyMaterial = null;
			o = FPrevInputCrypto;
			SBUtils.__Global.FreeAndNil(ref o);
			FPrevInputCrypto = null;
			o = FPrevOutputCrypto;
			SBUtils.__Global.FreeAndNil(ref o);
			FPrevOutputCrypto = null;
			o = FPrevInputKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref o);
			FPrevInputKeyMaterial = null;
			o = FPrevOutputKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref o);
			FPrevOutputKeyMaterial = null;
		}

		/// <summary>The premaster secret of the negotiated key exchange.</summary>
		protected internal byte[] TLS1GetPreMasterSecret()
		{
			switch (FTLS1CurrentCipherSuite.KeyExchangeAlgorithm)
			{
				case TSBKeyExchangeAlgorithm.kaDH:
				case TSBKeyExchangeAlgorithm.kaDHE:
				case TSBKeyExchangeAlgorithm.kaDHanon:
					return FTLS1DHPreMasterSecret;
				case TSBKeyExchangeAlgorithm.kaECDH_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDH_RSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_RSA:
				case TSBKeyExchangeAlgorithm.kaECDH_anon:
					return FTLS1ECPreMasterSecret;
				case TSBKeyExchangeAlgorithm.kaPSK:
				case TSBKeyExchangeAlgorithm.kaDHEPSK:
				case TSBKeyExchangeAlgorithm.kaRSAPSK:
				case TSBKeyExchangeAlgorithm.kaECDHE_PSK:
					return FTLS1PSKPreMasterSecret;
				default:
					return FTLS1PreMasterSecret;
			}
		}

		/// <summary>
		/// The master secret (RFC 5246 8.1; with the extended master secret, RFC 7627 4, over the
		/// hash of the handshake up to ClientKeyExchange) and the key block (RFC 5246 6.3): client
		/// and server MAC keys, write keys and IVs (IVs only for TLS 1.0 and AEAD suites). The
		/// client's write state is built at once; the server's keys wait for its ChangeCipherSpec.
		/// </summary>
		protected internal void TLS1CalculateKeys()
		{
			byte[] ClientServer = SBUtils.__Global.SBConcatArrays(FTLS1ClientRandom, FTLS1ServerRandom);
			byte[] ServerClient = SBUtils.__Global.SBConcatArrays(FTLS1ServerRandom, FTLS1ClientRandom);
			if (FUseExtendedMasterSecret && FPeerExtensions != null && FPeerExtensions.ExtendedMasterSecret.Enabled)
			{
				byte[] SessionHash = TLS1HandshakeHash(FHandshakeBufferToSecretIndex > 0 ? FHandshakeBufferToSecretIndex : FByteHandshakeBufferIndex);
				FTLS1MasterSecret = TLS1PRF(TLS1GetPreMasterSecret(), SBSSLConstants.__Global.SB_SSL_EXTENDED_MASTER_SECRET, SessionHash, 48);
			}
			else
				FTLS1MasterSecret = TLS1PRF(TLS1GetPreMasterSecret(), SBSSLConstants.__Global.SB_SSL_MASTER_SECRET, ClientServer, 48);
			bool Aead = TLS1IsAEADCipher(FTLS1CurrentCipherSuite.EncryptAlgorithm);
			int MacLen = Aead ? 0 : FTLS1CurrentCipherSuite.HashSize;
			int KeyLen = FTLS1CurrentCipherSuite.KeySize;
			int IVLen = (Aead || FVersion == SBSSLConstants.__Global.sbTLS1) ? FTLS1CurrentCipherSuite.IVSize : 0;
			byte[] Block = TLS1PRF(FTLS1MasterSecret, SBSSLConstants.__Global.SB_SSL_KEY_EXPANSION, ServerClient, 2 * (MacLen + KeyLen + IVLen));
			int i = 0;
			FTLS1ClientWriteMACSecret = SBUtils.__Global.CloneArray(Block, i, MacLen); i += MacLen;
			FTLS1ServerWriteMACSecret = SBUtils.__Global.CloneArray(Block, i, MacLen); i += MacLen;
			FTLS1ClientWriteKey = SBUtils.__Global.CloneArray(Block, i, KeyLen); i += KeyLen;
			FTLS1ServerWriteKey = SBUtils.__Global.CloneArray(Block, i, KeyLen); i += KeyLen;
			FTLS1ClientWriteIV = SBUtils.__Global.CloneArray(Block, i, IVLen); i += IVLen;
			FTLS1ServerWriteIV = SBUtils.__Global.CloneArray(Block, i, IVLen);
			FTLS1TempServerWriteMACSecret = SBUtils.__Global.CloneArray(FTLS1ServerWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref Block);
			TLS1InstallOutputCipher(FTLS1ClientWriteKey, (IVLen > 0 && !Aead) ? FTLS1ClientWriteIV : null);
		}

		/// <summary>The transcript hash over the first Count bytes of the handshake buffer (the PRF hash; MD5|SHA-1 before TLS 1.2).</summary>
		protected internal byte[] TLS1HandshakeHash(int Count)
		{
			if (FVersion == SBSSLConstants.__Global.sbTLS1 || FVersion == SBSSLConstants.__Global.sbTLS11)
			{
				byte[] Md5, Sha1;
				using (TElHashFunction H = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null))
				{
					H.Update(FByteHandshakeBuffer, 0, Count);
					Md5 = H.Finish();
				}
				using (TElHashFunction H = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null))
				{
					H.Update(FByteHandshakeBuffer, 0, Count);
					Sha1 = H.Finish();
				}
				return SBUtils.__Global.SBConcatArrays(Md5, Sha1);
			}
			using (TElHashFunction H = new TElHashFunction(GetTLS1PRFHashAlgorithm(), (SBCryptoProv.TElCustomCryptoProvider)null))
			{
				H.Update(FByteHandshakeBuffer, 0, Count);
				return H.Finish();
			}
		}

		/// <summary>
		/// verify_data = PRF(master_secret, "client finished" / "server finished",
		/// Hash(handshake_messages)) cut to 12 bytes (RFC 5246 7.4.9).
		/// </summary>
		protected internal byte[] TLS1CalculateFinishedDigest(TSBRole Side)
		{
			byte[] Lbl = (Side == TSBRole.sClient) ? (byte[])SBSSLConstants.__Global.SB_SSL_CLIENT_FINISHED : (byte[])SBSSLConstants.__Global.SB_SSL_SERVER_FINISHED;
			return TLS1PRF(FTLS1MasterSecret, Lbl, TLS1HandshakeHash(FByteHandshakeBufferIndex), 12);
		}

		public TElClientSSLExtensions Extensions
		{
			get { return FExtensions; }
		}

		public TElServerSSLExtensions PeerExtensions
		{
			get { return FPeerExtensions; }
		}

		public string SRPUsername
		{
			get { return FSRPUsername; }
			set { SetSRPUsername(value); }
		}

		public string SRPPassword
		{
			get { return FSRPPassword; }
			set { FSRPPassword = value; }
		}

		/// <summary>The Index-th server certificate type the client asks for (RFC 7250).</summary>
		protected internal TElSSLCertificateType FGetCertType(int Index)
		{
			return FExtensions.ServerCertificateType[Index];
		}

		protected internal void FSetCertType(int Index, TElSSLCertificateType Value)
		{
			FExtensions.ServerCertificateType.Enabled = true;
			FExtensions.ServerCertificateType[Index] = Value;
			FExtensions.ServerCertificateType.ExtensionType = 9;
		}

		protected internal TElSSLCertificateType FGetClientCertType(int Index)
		{
			return FExtensions.ClientCertificateType[Index];
		}

		protected internal void FSetClientCertType(int Index, TElSSLCertificateType Value)
		{
			FExtensions.ClientCertificateType.Enabled = true;
			FExtensions.ClientCertificateType[Index] = Value;
			FExtensions.ClientCertificateType.ExtensionType = 19;
		}

		/// <summary>Whether the named curve (TLS group id) is offered in supported_groups.</summary>
		protected internal bool FGetECCurves(int Index)
		{
			return FExtensions.ECCurves.IsCurveEnabled(Index);
		}

		protected internal void FSetECCurves(int Index, bool Value)
		{
			FExtensions.ECCurves.SetCurves(Index, Value);
		}

		/// <summary>Whether the EC point format is offered in ec_point_formats.</summary>
		protected internal bool FGetECPoints(int Index)
		{
			return FExtensions.ECPoints.GetPointType((byte)Index);
		}

		protected internal void FSetECPoints(int Index, bool Value)
		{
			FExtensions.ECPoints.SetPointType((byte)Index, Value);
		}

		/// <summary>
		/// Whether the crypto providers can do a suite: its cipher, hash and the public-key
		/// algorithms of its key exchange and signature.
		/// </summary>
		protected internal bool IsCipherSuiteSupportedByCryptoProvider(TSBEncryptAlgorithm Encryption, TSBDigestAlgorithm Digest,
			TSBKeyExchangeAlgorithm Exchange, TSBSignatureAlgorithm Signature)
		{
			SBCryptoProv.TElCustomCryptoProviderManager Manager = FCryptoProviderManager ?? SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			int Cipher = TLS1CipherAlgorithm(Encryption);
			if (Cipher != 0 && !Manager.IsAlgorithmSupported(Cipher))
				return false;
			int Hash = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(Digest);
			if (Digest != TSBDigestAlgorithm.daNULL && !Manager.IsAlgorithmSupported(Hash))
				return false;
			switch (Exchange)
			{
				case TSBKeyExchangeAlgorithm.kaRSA:
				case TSBKeyExchangeAlgorithm.kaRSAPSK:
					if (!Manager.IsAlgorithmSupported(SBConstants.__Global.SB_ALGORITHM_PK_RSA)) return false;
					break;
				case TSBKeyExchangeAlgorithm.kaDH:
				case TSBKeyExchangeAlgorithm.kaDHE:
				case TSBKeyExchangeAlgorithm.kaDHanon:
				case TSBKeyExchangeAlgorithm.kaDHEPSK:
					if (!Manager.IsAlgorithmSupported(SBConstants.__Global.SB_ALGORITHM_PK_DH)) return false;
					break;
				case TSBKeyExchangeAlgorithm.kaECDH_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDH_RSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_RSA:
				case TSBKeyExchangeAlgorithm.kaECDH_anon:
				case TSBKeyExchangeAlgorithm.kaECDHE_PSK:
					if (!Manager.IsAlgorithmSupported(SBConstants.__Global.SB_ALGORITHM_PK_ECDH)) return false;
					break;
			}
			if (Signature == TSBSignatureAlgorithm.saDSA && !Manager.IsAlgorithmSupported(SBConstants.__Global.SB_ALGORITHM_PK_DSA))
				return false;
			if (Signature == TSBSignatureAlgorithm.saECDSA && !Manager.IsAlgorithmSupported(SBConstants.__Global.SB_ALGORITHM_PK_ECDSA))
				return false;
			return true;
		}

		/// <summary>The symmetric algorithm id of a suite cipher, 0 for the null cipher.</summary>
		protected internal static int TLS1CipherAlgorithm(TSBEncryptAlgorithm Alg)
		{
			switch (Alg)
			{
				case TSBEncryptAlgorithm.eaRC4: return SBConstants.__Global.SB_ALGORITHM_CNT_RC4;
				case TSBEncryptAlgorithm.eaRC2: return SBConstants.__Global.SB_ALGORITHM_CNT_RC2;
				case TSBEncryptAlgorithm.eaDES: return SBConstants.__Global.SB_ALGORITHM_CNT_DES;
				case TSBEncryptAlgorithm.ea3DES: return SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
				case TSBEncryptAlgorithm.eaAES128:
				case TSBEncryptAlgorithm.eaAES128GCM:
				case TSBEncryptAlgorithm.eaAES128CCM:
				case TSBEncryptAlgorithm.eaAES128CCM8: return SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
				case TSBEncryptAlgorithm.eaAES256:
				case TSBEncryptAlgorithm.eaAES256GCM: return SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
				case TSBEncryptAlgorithm.eaCamellia128:
				case TSBEncryptAlgorithm.eaCamellia128GCM: return SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA128;
				case TSBEncryptAlgorithm.eaCamellia256:
				case TSBEncryptAlgorithm.eaCamellia256GCM: return SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA256;
				case TSBEncryptAlgorithm.eaSeed: return SBConstants.__Global.SB_ALGORITHM_CNT_SEED;
				case TSBEncryptAlgorithm.eaChaCha20Poly1305: return SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20;
				default: return 0;
			}
		}

		/// <summary>
		/// Builds the TLS suites to offer: enabled, supported by the crypto providers and usable
		/// with an enabled version (TLS 1.3 suites only with TLS 1.3, AEAD and SHA-256/384 suites
		/// from TLS 1.2, RC4 never over DTLS, RFC 6347 4.1.2.2), in the priority order of the sort
		/// helper.
		/// </summary>
		protected internal void TLS1GetCipherSuites()
		{
			SBLists.ArrayList TempList = new SBLists.ArrayList();
			try
			{
				for (int i = 0; i < __Global.TLS1Suites.Length; i++)
				{
					bool Tls13 = __Global.TLS1SuitesFirsts[i] == 0x13;
					bool Tls12Only = !Tls13 && (TLS1IsAEADCipher(__Global.TLS1SuitesEncryptions[i])
						|| __Global.TLS1SuitesDigests[i] == TSBDigestAlgorithm.daSHA256 || __Global.TLS1SuitesDigests[i] == TSBDigestAlgorithm.daSHA384);
					if (!GetCipherSuite(__Global.TLS1Suites[i]))
						continue;
					if (Tls13 && !VersionEnabled(SBSSLConstants.__Global.sbTLS13))
						continue;
					if (Tls12Only && !VersionEnabled(SBSSLConstants.__Global.sbTLS12))
						continue;
					if (!Tls13 && !VersionEnabled(SBSSLConstants.__Global.sbTLS1) && !VersionEnabled(SBSSLConstants.__Global.sbTLS11) && !VersionEnabled(SBSSLConstants.__Global.sbTLS12))
						continue;
					if (FUseDTLS && __Global.TLS1SuitesEncryptions[i] == TSBEncryptAlgorithm.eaRC4)
						continue;
					if (!IsCipherSuiteSupportedByCryptoProvider(__Global.TLS1SuitesEncryptions[i], __Global.TLS1SuitesDigests[i], __Global.TLS1SuitesExchanges[i], __Global.TLS1SuitesSignatures[i]))
						continue;
					TempList.Add(new TElCipherSuiteSortHelper(__Global.TLS1Suites[i], i, this));
				}
				TempList.Sort(new TCipherSuiteSortFuncClass());
				FTLS1CipherSuites = new TSSL3CipherSuite[TempList.Count];
				for (int i = 0; i < TempList.Count; i++)
					FTLS1CipherSuites[i] = TLS1SuiteFromTable((TempList[i] as TElCipherSuiteSortHelper).FPrivateIndex);
			}
			finally
			{
				object o = TempList;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>The suite description of entry Index of the TLS tables.</summary>
		protected internal static TSSL3CipherSuite TLS1SuiteFromTable(int Index)
		{
			TSSL3CipherSuite Result = default(TSSL3CipherSuite);
			Result.Index = __Global.TLS1Suites[Index];
			Result.First = __Global.TLS1SuitesFirsts[Index];
			Result.Second = __Global.TLS1SuitesSeconds[Index];
			Result.EncryptAlgorithm = __Global.TLS1SuitesEncryptions[Index];
			Result.DigestAlgorithm = __Global.TLS1SuitesDigests[Index];
			Result.KeyExchangeAlgorithm = __Global.TLS1SuitesExchanges[Index];
			Result.SignatureAlgorithm = __Global.TLS1SuitesSignatures[Index];
			Result.Exportable = __Global.TLS1SuitesExportables[Index];
			Result.KeySize = (byte)__Global.TLS1SuitesKeySizes[Index];
			Result.IVSize = (byte)__Global.TLS1SuitesIVSizes[Index];
			Result.HashSize = (byte)__Global.TLS1SuitesHashSizes[Index];
			Result.RealHashSize = (byte)__Global.TLS1SuitesRealHashSizes[Index];
			Result.PRFHashAlgorithm = (__Global.TLS1SuitesDigests[Index] == TSBDigestAlgorithm.daSHA384)
				? SBConstants.__Global.SB_ALGORITHM_DGST_SHA384 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			return Result;
		}

		/// <summary>
		/// Takes the complete records out of the receive buffer (SSL 2.0 two/three-byte headers,
		/// SSL 3.0/TLS five-byte headers, DTLS thirteen-byte headers) and hands each to the record
		/// layer of the negotiated version; an incomplete record stays for the next read.
		/// </summary>
		protected internal void AnalyzeBuffer()
		{
			int Index = 0;
			while (!FSessionClosed)
			{
				int Avail = FByteBufferIndex - Index;
				if (FVersion == SBSSLConstants.__Global.sbSSL2)
				{
					if (Avail < 2)
						break;
					int HdrLen, RecLen;
					if ((FByteBuffer[Index] & 0x80) != 0)
					{
						HdrLen = 2;
						RecLen = ((FByteBuffer[Index] & 0x7F) << 8) | FByteBuffer[Index + 1];
						FSSL2PaddingLength = 0;
					}
					else
					{
						if (Avail < 3)
							break;
						HdrLen = 3;
						RecLen = ((FByteBuffer[Index] & 0x3F) << 8) | FByteBuffer[Index + 1];
						FSSL2PaddingLength = FByteBuffer[Index + 2];
					}
					if (Avail < HdrLen + RecLen)
						break;
					SSL2ParseOnRecordLayer(SBUtils.__Global.CloneArray(FByteBuffer, Index + HdrLen, RecLen), RecLen);
					Index += HdrLen + RecLen;
					continue;
				}
				int Hdr = FUseDTLS ? 13 : 5;
				if (Avail < Hdr)
					break;
				int Len = (FByteBuffer[Index + Hdr - 2] << 8) | FByteBuffer[Index + Hdr - 1];
				if (Len > 16384 + 2048)
				{
					SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adRecordOverflow);
					DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adRecordOverflow), true, false);
					DoCloseConnection(SBUtils.TSBCloseReason.crError);
					FByteBufferIndex = 0;
					return;
				}
				if (Avail < Hdr + Len)
				{
					if (FUseDTLS)
						Index = FByteBufferIndex; // a cut datagram is dropped (RFC 6347 4.1.2.7)
					break;
				}
				TSSL3ContentType ContentType = TSSL3ContentType.ctUnknown;
				for (int j = 0; j < __Global.SSL3ContentTypes.Length - 1; j++)
					if (__Global.SSL3ContentTypes[j] == FByteBuffer[Index])
						ContentType = (TSSL3ContentType)j;
				byte[] Body = SBUtils.__Global.CloneArray(FByteBuffer, Index + Hdr, Len);
				int Epoch = FUseDTLS ? ((FByteBuffer[Index + 3] << 8) | FByteBuffer[Index + 4]) : 0;
				long SeqNum = 0;
				if (FUseDTLS)
					for (int j = 0; j < 6; j++)
						SeqNum = (SeqNum << 8) | FByteBuffer[Index + 5 + j];
				Index += Hdr + Len;
				if (ContentType == TSSL3ContentType.ctUnknown)
				{
					SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adUnexpectedMessage);
					DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adUnexpectedMessage), true, false);
					DoCloseConnection(SBUtils.TSBCloseReason.crError);
					Index = FByteBufferIndex;
					break;
				}
				if (FVersion == SBSSLConstants.__Global.sbSSL3)
					SSL3ParseOnRecordLayer(Body, Len, ContentType);
				else
					TLS1ParseOnRecordLayer(Body, ContentType, Epoch, SeqNum);
			}
			if (Index > 0)
			{
				int Rest = FByteBufferIndex - Index;
				if (Rest > 0)
					SBUtils.__Global.SBMove(FByteBuffer, Index, FByteBuffer, 0, Rest);
				FByteBufferIndex = Rest > 0 ? Rest : 0;
			}
		}

		/// <summary>Whether records from the server are protected (its ChangeCipherSpec, or the TLS 1.3 handshake keys, are in force).</summary>
		protected internal bool TLS1InputEncrypted()
		{
			return FInputCrypto != null || (FTLS1State == TSSL3State.st3ServerChangeCipherSpecReceived && FTLS1CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaNULL)
				|| FTLS1State == TSSL3State.st3ServerFinishedReceived || FTLS1State == TSSL3State.st3EncryptedDataTransfer;
		}

		/// <summary>
		/// One TLS record from the server: removes its protection (TLS 1.3 AEAD and inner content
		/// type; TLS 1.0-1.2 AEAD, or decryption, padding and MAC check done without an early
		/// exit), then handles ChangeCipherSpec, alerts, application data and handshake data.
		/// </summary>
		protected internal void TLS1ParseOnRecordLayer(byte[] Body, TSSL3ContentType ContentType, int Epoch, long SeqNum)
		{
			if (FNegotiationFailed)
			{
				DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false);
				DoCloseConnection(SBUtils.TSBCloseReason.crError);
				return;
			}
			if (!FUseDTLS)
				SeqNum = FTLS1ServerSeqNum;
			byte[] Data = Body;
			bool Protected = ContentType != TSSL3ContentType.ctChangeCipherSpec && TLS1InputEncrypted()
				&& (!FUseDTLS || Epoch == FTLS1ServerEpoch);
			if (Protected)
			{
				Data = (FVersion == SBSSLConstants.__Global.sbTLS13)
					? TLS13OpenRecord(Body, ref ContentType, SeqNum)
					: TLS1OpenRecord(Body, ContentType, SeqNum, Epoch);
				if (Data == null)
				{
					SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adBadRecordMac);
					DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adBadRecordMac), true, false);
					DoCloseConnection(SBUtils.TSBCloseReason.crError);
					return;
				}
			}
			// a TLS 1.3 compatibility ChangeCipherSpec is not protected and not counted (RFC 8446 5, D.4)
			if ((!FUseDTLS || Epoch == FTLS1ServerEpoch) && (Protected || FVersion != SBSSLConstants.__Global.sbTLS13))
				FTLS1ServerSeqNum++;
			switch (ContentType)
			{
				case TSSL3ContentType.ctChangeCipherSpec:
					if (FVersion != SBSSLConstants.__Global.sbTLS13)
						TLS1ParseOnChangeCipherSpecLayer();
					break;
				case TSSL3ContentType.ctApplicationData:
					SSL3ParseApplicationData(Data);
					break;
				case TSSL3ContentType.ctAlert:
					if (Data != null && Data.Length >= 2)
					{
						if (Data[0] == 1 && SBSSLCommon.__Global.ConvertSSLError(Data[1]) == TSBAlertDescription.adCloseNotify)
						{
							DoCloseConnection(SBUtils.TSBCloseReason.crClose);
							FSessionClosed = true;
						}
						else if (Data[0] == 2 || FVersion == SBSSLConstants.__Global.sbTLS13)
						{
							DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.__Global.ConvertSSLError(Data[1])), true, true);
							DoCloseConnection(SBUtils.TSBCloseReason.crError);
						}
						else
							DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.__Global.ConvertSSLError(Data[1])), false, true);
					}
					else
						DoCloseConnection(SBUtils.TSBCloseReason.crError);
					break;
				case TSSL3ContentType.ctHandshake:
					TLS1ParseOnHandshakeLayer(Data);
					break;
				case TSSL3ContentType.ctHeartbeat:
					break;
			}
		}

		/// <summary>
		/// The server's ChangeCipherSpec: its keys from the key block take over the read side and
		/// its sequence number restarts at 0 (the record itself was counted before).
		/// </summary>
		protected internal void TLS1ParseOnChangeCipherSpecLayer()
		{
			FTLS1State = TSSL3State.st3ServerChangeCipherSpecReceived;
			bool Aead = TLS1IsAEADCipher(FTLS1CurrentCipherSuite.EncryptAlgorithm);
			TLS1InstallInputCipher(FTLS1ServerWriteKey, (!Aead && FTLS1ServerWriteIV != null && FTLS1ServerWriteIV.Length > 0) ? FTLS1ServerWriteIV : null);
			FTLS1ServerWriteMACSecret = SBUtils.__Global.CloneArray(FTLS1TempServerWriteMACSecret);
			if (FUseDTLS)
				FTLS1ServerEpoch++;
			FTLS1ServerSeqNum = 0;
		}

		/// <summary>Builds the inbound cipher of the current suite (like the outbound one).</summary>
		protected internal void TLS1InstallInputCipher(byte[] Key, byte[] IV)
		{
			TElSymmetricCrypto SavedCrypto = FOutputCrypto;
			TElSymmetricKeyMaterial SavedKey = FOutputKeyMaterial;
			FOutputCrypto = null;
			FOutputKeyMaterial = null;
			try
			{
				TLS1InstallOutputCipher(Key, IV);
				object o = FInputCrypto;
				SBUtils.__Global.FreeAndNil(ref o);
				o = FInputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref o);
				FInputCrypto = FOutputCrypto;
				FInputKeyMaterial = FOutputKeyMaterial;
				if (FInputCrypto != null && !TLS1IsAEADCipher(FTLS1CurrentCipherSuite.EncryptAlgorithm))
					FInputCrypto.InitializeDecryption();
			}
			finally
			{
				FOutputCrypto = SavedCrypto;
				FOutputKeyMaterial = SavedKey;
			}
		}

		/// <summary>AEAD decryption of one record (ciphertext followed by the tag); null when the tag does not verify (the provider reports it by its own error class).</summary>
		protected internal byte[] TLS1OpenAEAD(byte[] Nonce, byte[] Aad, byte[] Buffer, int StartIndex, int Len)
		{
			try
			{
				FInputCrypto.Nonce = Nonce;
				int TagLen = FInputCrypto.TagSize;
				if (FTLS1CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM
					|| FTLS1CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8)
				{
					FInputCrypto.AssociatedDataSize = Aad.Length;
					FInputCrypto.PayloadSize = Len - TagLen;
				}
				FInputCrypto.InitializeDecryption();
				FInputCrypto.AssociatedData = true;
				byte[] Tmp = new byte[1];
				int TmpLen = 1;
				FInputCrypto.DecryptUpdate(Aad, 0, Aad.Length, ref Tmp, 0, ref TmpLen);
				FInputCrypto.AssociatedData = false;
				byte[] Out = new byte[Len + 64];
				int OutLen = Out.Length;
				FInputCrypto.DecryptUpdate(Buffer, StartIndex, Len, ref Out, 0, ref OutLen);
				int Index = OutLen;
				OutLen = Out.Length - Index;
				FInputCrypto.FinalizeDecryption(ref Out, Index, ref OutLen);
				SBUtils.__Global.SetLength(ref Out, Index + OutLen);
				return Out;
			}
			catch (SBBaseClasses.ESecureBlackboxError)
			{
				return null;
			}
		}

		/// <summary>Removes the protection of a TLS 1.0-1.2 record; null when it does not verify.</summary>
		protected internal byte[] TLS1OpenRecord(byte[] Body, TSSL3ContentType ContentType, long SeqNum, int Epoch)
		{
			TSSL3CipherSuite Suite = FTLS1CurrentCipherSuite;
			byte[] SeqBytes = TLS1SeqNumBytes(SeqNum, Epoch);
			byte Type = __Global.SSL3ContentTypes[(int)ContentType];
			int Len = (Body != null) ? Body.Length : 0;
			if (TLS1IsAEADCipher(Suite.EncryptAlgorithm))
			{
				int Explicit = (Suite.EncryptAlgorithm == TSBEncryptAlgorithm.eaChaCha20Poly1305) ? 0 : 8;
				int TagLen = (Suite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8) ? 8 : 16;
				int PlainLen = Len - Explicit - TagLen;
				if (PlainLen < 0)
					return null;
				byte[] Nonce;
				if (Explicit == 0)
				{
					Nonce = SBUtils.__Global.CloneArray(FTLS1ServerWriteIV, 0, 12);
					for (int j = 0; j < 8; j++)
						Nonce[4 + j] ^= SeqBytes[j];
				}
				else
				{
					Nonce = new byte[12];
					SBUtils.__Global.SBMove(FTLS1ServerWriteIV, 0, Nonce, 0, 4);
					SBUtils.__Global.SBMove(Body, 0, Nonce, 4, 8);
				}
				byte[] Aad = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, Type, FSSLVersion.Major, FSSLVersion.Minor, (byte)(PlainLen >> 8), (byte)PlainLen };
				SBUtils.__Global.SBMove(SeqBytes, 0, Aad, 0, 8);
				return TLS1OpenAEAD(Nonce, Aad, Body, Explicit, Len - Explicit);
			}
			byte[] Plain = Body;
			bool Block = FInputCrypto != null && !FInputCrypto.IsStreamCipher;
			if (FInputCrypto != null)
			{
				if (Block && (Len == 0 || Len % FInputCrypto.BlockSize != 0))
					return null;
				Plain = new byte[Len + 64];
				int OutLen = Plain.Length;
				FInputCrypto.DecryptUpdate(Body, 0, Len, ref Plain, 0, ref OutLen);
				SBUtils.__Global.SetLength(ref Plain, OutLen);
			}
			int MacLen = Suite.HashSize;
			int Start = (Block && FVersion != SBSSLConstants.__Global.sbTLS1) ? FInputCrypto.BlockSize : 0;
			int End = Plain.Length;
			bool Ok = true;
			if (Block)
			{
				int Pad = Plain.Length > 0 ? Plain[Plain.Length - 1] : 0;
				if (Pad + 1 + MacLen + Start > Plain.Length)
				{
					Ok = false;
					Pad = 0;
				}
				for (int j = Plain.Length - 1 - Pad; j < Plain.Length; j++)
					Ok &= Plain[j] == Pad;
				End = Plain.Length - Pad - 1;
			}
			int DataLen = End - MacLen - Start;
			if (DataLen < 0)
				return null;
			if (MacLen > 0)
			{
				byte[] Mac = TLS1RecordMAC(FTLS1ServerWriteMACSecret, Suite.DigestAlgorithm, SeqBytes, Type, FSSLVersion.Major, FSSLVersion.Minor, Plain, Start, DataLen);
				int Diff = 0;
				for (int j = 0; j < MacLen; j++)
					Diff |= Mac[j] ^ Plain[Start + DataLen + j];
				Ok &= Diff == 0;
			}
			return Ok ? SBUtils.__Global.CloneArray(Plain, Start, DataLen) : null;
		}

		/// <summary>
		/// Opens a TLS 1.3 record (RFC 8446 5.2): AEAD with the header as additional data, then the
		/// zero padding is stripped and the last non-zero byte gives the real content type.
		/// </summary>
		protected internal byte[] TLS13OpenRecord(byte[] Body, ref TSSL3ContentType ContentType, long SeqNum)
		{
			int Len = (Body != null) ? Body.Length : 0;
			byte[] Aad = new byte[] { 23, 3, 3, (byte)(Len >> 8), (byte)Len };
			byte[] Nonce = SBUtils.__Global.CloneArray(FTLS1ServerWriteIV, 0, 12);
			for (int j = 0; j < 8; j++)
				Nonce[4 + j] ^= (byte)(SeqNum >> (56 - 8 * j));
			byte[] Inner = TLS1OpenAEAD(Nonce, Aad, Body, 0, Len);
			if (Inner == null)
				return null;
			int i = Inner.Length - 1;
			while (i >= 0 && Inner[i] == 0)
				i--;
			if (i < 0)
				return null;
			ContentType = TSSL3ContentType.ctUnknown;
			for (int j = 0; j < __Global.SSL3ContentTypes.Length - 1; j++)
				if (__Global.SSL3ContentTypes[j] == Inner[i])
					ContentType = (TSSL3ContentType)j;
			return SBUtils.__Global.CloneArray(Inner, 0, i);
		}

		/// <summary>
		/// SSL 3.0 handshake data from the server: messages (type, 24-bit length, body) may span
		/// records or share one, so an incomplete tail waits in FHandshakeSpool. Each message but
		/// HelloRequest goes into the transcript before it is handled (Finished adds itself when
		/// it is answered); a message the client never receives ends the connection with
		/// unexpected_message.
		/// </summary>
		protected internal void SSL3ParseOnHandshakeLayer(byte[] Data)
		{
			byte[] Buf = SBUtils.__Global.SBConcatArrays(FHandshakeSpool ?? SBUtils.__Global.EmptyArray(), Data ?? SBUtils.__Global.EmptyArray());
			int Index = 0;
			while (Buf.Length - Index >= 4 && !FSessionClosed)
			{
				int Len = (Buf[Index + 1] << 16) | (Buf[Index + 2] << 8) | Buf[Index + 3];
				if (Buf.Length - Index - 4 < Len)
					break;
				byte Type = Buf[Index];
				byte[] Body = SBUtils.__Global.CloneArray(Buf, Index + 4, Len);
				if (Type != 0 && Type != 20)
					SSL3AddToHash(Buf, Index, 4 + Len);
				Index += 4 + Len;
				switch (Type)
				{
					case 0:
						SSL3ParseServerHelloRequest();
						break;
					case 2:
						SSL3ParseServerHello(Body);
						break;
					case 11:
						SSL3ParseCertificate(Body);
						break;
					case 12:
						SSL3ParseServerKeyExchange(Body);
						break;
					case 13:
						SSL3ParseCertificateRequest(Body);
						break;
					case 14:
						SSL3ParseServerHelloDone();
						break;
					case 20:
						SSL3ParseServerFinished(Body);
						break;
					default:
						SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adUnexpectedMessage);
						DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adUnexpectedMessage), true, false);
						DoCloseConnection(SBUtils.TSBCloseReason.crError);
						Index = Buf.Length;
						break;
				}
			}
			FHandshakeSpool = SBUtils.__Global.CloneArray(Buf, Index, Buf.Length - Index);
		}

		/// <summary>
		/// The server's Certificate message (RFC 6101 5.6.2): a 24-bit-length list of 24-bit-length
		/// DER certificates, the server's own first. The chain is validated and its first key
		/// taken (TLS1LoadServerChain); an empty or cut list is a bad_certificate.
		/// </summary>
		protected internal void SSL3ParseCertificate(byte[] Body)
		{
			int Len = (Body != null) ? Body.Length : 0;
			int ListLen = (Len >= 3) ? ((Body[0] << 16) | (Body[1] << 8) | Body[2]) : -1;
			int CertLen = (Len >= 6) ? ((Body[3] << 16) | (Body[4] << 8) | Body[5]) : -1;
			if (ListLen != Len - 3 || CertLen <= 0 || CertLen > ListLen - 3)
			{
				SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adBadCertificate);
				DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adBadCertificate), true, false);
				DoCloseConnection(SBUtils.TSBCloseReason.crError);
				return;
			}
			// the chain is read, validated and its key taken as for TLS (same message layout)
			if (TLS1LoadServerChain(Body, 0, false))
				FSSL3State = TSSL3State.st3CertificateReceived;
		}

		/// <summary>
		/// The SSL 3.0 key block (RFC 6101 6.2.2): MD5(master | SHA("A" | master | server_random |
		/// client_random)), then "BB", "CCC", ... until it covers both MAC secrets, keys and IVs.
		/// The client's write state is built at once; the server's keys wait for its
		/// ChangeCipherSpec (SSL3SetInputKeys). Export suites are not offered, so no final-key step.
		/// </summary>
		protected internal void SSL3CalculateKeys()
		{
			TSSL3CipherSuite Suite = FSSL3CurrentCipherSuite;
			bool Block = Suite.EncryptAlgorithm != TSBEncryptAlgorithm.eaRC4 && Suite.EncryptAlgorithm != TSBEncryptAlgorithm.eaNULL;
			int MacLen = Suite.HashSize;
			int KeyLen = Suite.KeySize;
			int IVLen = Block ? Suite.IVSize : 0;
			int Need = 2 * (MacLen + KeyLen + IVLen);
			byte[] KeyBlock = new byte[((Need + 15) / 16) * 16];
			byte[] Part = null;
			for (int i = 0; i * 16 < Need; i++)
			{
				SSL3CalculateSingleKeyBlock(SBSSLCommon.__Global.SingleKeys3[i], ref Part);
				SBUtils.__Global.SBMove(Part, 0, KeyBlock, i * 16, 16);
			}
			SBUtils.__Global.ReleaseArray(ref Part);
			int Pos = 0;
			FSSL3ClientWriteMACSecret = SBUtils.__Global.CloneArray(KeyBlock, Pos, MacLen); Pos += MacLen;
			FSSL3TempServerWriteMACSecret = SBUtils.__Global.CloneArray(KeyBlock, Pos, MacLen); Pos += MacLen;
			FSSL3ClientWriteKey = SBUtils.__Global.CloneArray(KeyBlock, Pos, KeyLen); Pos += KeyLen;
			FSSL3ServerWriteKey = SBUtils.__Global.CloneArray(KeyBlock, Pos, KeyLen); Pos += KeyLen;
			FSSL3ClientWriteIV = SBUtils.__Global.CloneArray(KeyBlock, Pos, IVLen); Pos += IVLen;
			FSSL3ServerWriteIV = SBUtils.__Global.CloneArray(KeyBlock, Pos, IVLen);
			SBUtils.__Global.ReleaseArray(ref KeyBlock);
			InstallOutputCipher(Suite, FSSL3ClientWriteKey, IVLen > 0 ? FSSL3ClientWriteIV : null);
		}

		/// <summary>
		/// Sends a TLS 1.3 KeyUpdate (RFC 8446 4.6.3) under the current keys, asking the server to
		/// update its keys too when RequestUpdate is set; post-handshake, so not in the transcript.
		/// The caller moves the client's own keys on afterwards.
		/// </summary>
		protected internal void TLS13SendKeyUpdateRequest(bool RequestUpdate)
		{
			byte[] Msg = new byte[] { __Global.SSL3HandshakeTypes[(int)TSSL3HandshakeType.htKeyUpdateRequest], 0, 0, 1, (byte)(RequestUpdate ? 1 : 0) };
			TLS13SendEncrypted(TSSL3ContentType.ctHandshake, Msg, 0, Msg.Length);
			FLastKeyUpdateTick = SBUtils.__Global.GetTickCount();
		}

		/// <summary>
		/// The certificate_authorities of a CertificateRequest (RFC 5246 7.4.4): a 16-bit-length
		/// list of 16-bit-length DER distinguished names, kept as the peer's acceptable CAs. False
		/// when the list is cut or a name does not parse.
		/// </summary>
		protected internal bool ProcessAcceptableCAs(byte[] Buffer, int Index, int Count)
		{
			FPeerExtensions.ClearAcceptableCAs();
			if (Count < 2)
				return false;
			int ListLen = (Buffer[Index] << 8) | Buffer[Index + 1];
			if (ListLen > Count - 2)
				return false;
			int i = Index + 2;
			int End = i + ListLen;
			while (i < End)
			{
				if (End - i < 2)
					return false;
				int Len = (Buffer[i] << 8) | Buffer[i + 1];
				i += 2;
				if (Len > End - i)
					return false;
				SBRDN.TElRelativeDistinguishedName Name = new SBRDN.TElRelativeDistinguishedName();
				if (!Name.LoadFromBuffer(Buffer, i, Len))
				{
					Name.Free();
					return false;
				}
				FPeerExtensions.AddAcceptableCAs(Name);
				i += Len;
			}
			return true;
		}
	}
}
