/*
 * Server-side send steps for TLS and DTLS handshakes: each method builds one message body, such as
 * ServerHello, ChangeCipherSpec, Finished, an alert or a session ticket, and hands it to the
 * shared record and handshake layer senders. The key-setup methods derive the master secret from
 * the pre-master secret and create the input and output cipher objects that later sends and
 * receives use. Shared connection state ties the methods together: FTLS1SecureParams holds the
 * randoms, cipher suite and keys; FServerState, FSecureHandshake and FVersion decide between plain
 * and encrypted sending; and FSessionPool supplies the pool and the ticket keys.
 */
using System;
using SBUtils;
using SBSocket;
using SBSSLCommon;
using SBSSLExtensions;
using SBSessionPool;
using SBBinaryTreeBase;
using SBX509;
using SBPublicKeyCrypto;
using SBRSA;
using SBDSA;
using SBECC;
using SRP;
using SBHashFunction;
using SBSymmetricCrypto;
using SBZlib;
using SBVersionInfo;
using SBCustomCertStorage;
using SBStrUtils;
using SBRandom;
using SBDumper;
using SBASN1Tree;
using static SBUtils.__Global;

namespace SBSSLServer
{
	public partial class TElSSLServer : TElSSLClass
	{
		/// <summary>
		/// Sends a handshake message of type 14 with an empty body, so only the handshake header
		/// goes out.
		/// </summary>
		protected internal void TLS1SendServerHelloDone()
		{
			if ((SBDumper.__Global.Dumper != null) && (((long) SBDumper.__Global.Dumper.Level) != (long) SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
					InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerHelloDone",
					"Start");
			TLS1SendOnHandshakeLayer(14, EmptyArray(), 0, 0);
		}

		protected internal void TLS1SendServerChangeCipherSpec()
		{
			if ((SBDumper.__Global.Dumper != null) && (((long) SBDumper.__Global.Dumper.Level) != (long) SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
					InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerChangeCipherSpec",
					"Start");
			// Plain TLS sends ChangeCipherSpec right away, while DTLS hands it to a scheduler that
			// manages how it is sent.
			if (!FUseDTLS)
			{
				if (!FSecureHandshake)
				{
					// With no encryption yet, the server sequence number is set to -1 just before
					// the plain one-byte record.
					FServerSeqNum = -1L;
					TLS1SendOnRecordLayer(20, GetByteArrayFromByte(1),
						0, 1, 0);
				}
				else
				{
					// During a handshake that is already encrypted, the message goes through the
					// current cipher, and only then are both sequence numbers zeroed for the new
					// keys.
					TLS1SendEncrypted(20, GetByteArrayFromByte(1), 0, 1, 0);
					FClientSeqNum = 0;
					FServerSeqNum = 0;
				}
			}
			else
			{
				byte[] TempArray = null;
				// When bit 2 of Options is set, the DTLS body is three bytes, 1,0,0, instead of
				// the single byte 1.
				if ((this.Options & 2) == 2)
				{
					SetLength(ref TempArray, 3);
					TempArray[0] = 1;
					TempArray[1] = 0;
					TempArray[2] = 0;
				}
				else
				{
					SetLength(ref TempArray, 1);
					TempArray[0] = 1;
				}

				DTLSScheduleChangeCipherSpecMessage(
					TempArray, 0, (TempArray != null)
						? TempArray.Length
						: 0);
				// The scheduler gets the array with its offset and length before this release.
				ReleaseArray(ref TempArray);
			}
		}

		protected internal void TLS1SendServerFinished()
		{
			if ((SBDumper.__Global.Dumper != null) && (((long) SBDumper.__Global.Dumper.Level) != (long) SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
					InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerFinished",
					"Start");
			// FLastServerVerify keeps its own copy, so releasing Finished afterwards leaves the
			// stored verify data intact.
			byte[] Finished = TLS1CalculateFinishedDigest(TSBEndPoint.epServer);
			FLastServerVerify = CloneArray(Finished);
			// At most 12 bytes of the digest are sent; for example, a 20-byte digest is cut to 12
			// and a shorter one is sent whole.
			TLS1SendOnHandshakeLayer(20, Finished, 0, (byte) Math.Min(
				(Finished != null)
					? Finished.Length
					: 0, 12));
			ReleaseArray(ref Finished);
			// The DTLS handshake message counter starts again at 0 once Finished has gone out.
			FDTLSHandshakeMessageSeq = 0;
			// Session bookkeeping and the open-connection event run only for a first handshake,
			// not for either kind of renegotiation.
			if ((!FRenegotiating) && (!FStatelessRenegotiating))
            {
				// When a certificate is required but none arrived, the server raises a
				// handshake-failure error, closes, sets FError and returns before it caches the
				// session or opens the connection.
				if (ClientAuthentication && (AuthenticationLevel == TSBAuthenticationLevel.alRequireCert) &&
				    (!FClientCertReceived))
				{
					DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false);
					DoCloseConnection(SBUtils.TSBCloseReason.crError);
					FError = true;
					return;
				}

				object UserData = null;
				bool Cache = false;
				// The handler may attach UserData and set Cache; asking to cache while no session
				// pool is present throws instead of losing the request.
				if (FOnSessionCreated != null)
				{
					FOnSessionCreated(this, FTLS1SecureParams.SessionID, ref UserData, ref Cache);
					if (Cache && FSessionPool == null)
						throw new EElSecureServerError(@"Session pool is not available, can't store session information");
				}

				// The session is added whenever a pool exists, with the master secret, session ID,
				// the client-certificate flag and the handler's UserData and Cache flag.
				if (FSessionPool != null)
					FSessionPool.Add(this, SBSessionPool.__Global.SB_SP_VERSION_SSL3, FTLS1SecureParams.MasterSecret,
						FTLS1SecureParams.SessionID,
						FClientCertReceived, UserData, Cache);
				short SSLProtocol;
				// Version minor 3, or 253 under DTLS, maps to 16; minor 2, or 255 under DTLS, maps
				// to 8; any other version maps to 4.
				if ((FSSLVersion.Minor == 3) ||
				    ((FSSLVersion.Minor == 253) && FUseDTLS))
				{
					SSLProtocol = 16;
				}
				else if ((FSSLVersion.Minor == 2) ||
				         ((FSSLVersion.Minor == 255) && FUseDTLS))
				{
					SSLProtocol = 8;
				}
				else
				{
					SSLProtocol = 4;
				}

				(FConnectionInfo as TElServerSSLConnectionInfo).Initialize2(SSLProtocol,
					__Global.TLS1Suites[FTLS1SecureParams.CipherSuite.Index], FLastChain, FClientCerts,
					GetSessionID(),
					FRenegotiating, FECParams.Curve);
				// The connection info is filled in before DoOpenConnection, so handlers of that
				// event see the final cipher suite, chains and session ID.
				DoOpenConnection();
			}
		}

		/// <summary>
		/// Sends a handshake message of type 0 with an empty body.
		/// </summary>
		protected internal void TLS1SendServerHelloRequest()
		{
			if ((SBDumper.__Global.Dumper != null) && (((long) SBDumper.__Global.Dumper.Level) != (long) SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
					InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerHelloRequest",
					"Start");
			TLS1SendOnHandshakeLayer(0, EmptyArray(), 0, 0);
		}

		protected internal void TLS1SendServerAlert(int AlertLevel, int AlertDescription)
		{
			if ((SBDumper.__Global.Dumper != null) && (((long) SBDumper.__Global.Dumper.Level) != (long) SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
					InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerAlert",
					@"Input: " + SBStrUtils.__Global.IntToStr(AlertLevel) + @", " +
					SBStrUtils.__Global.IntToStr(AlertDescription));
			// The alert body is two bytes: the level, then the description, each cut to its low
			// byte.
			byte[] Alert = null;
			SetLength(ref Alert, 2);
			Alert[0] = (byte) AlertLevel;
			Alert[1] = (byte) AlertDescription;
			// With FVersion 32, the alert is encrypted unless the server is still before
			// negotiation or has only received ClientHello; otherwise it is encrypted only in the
			// application data phase or during a secure handshake.
			if ((FVersion == 32)
				? (!((FServerState == TSBServerState.ssBeforeNegotiation) ||
				     (FServerState == TSBServerState.ssClientHelloReceived)))
				: ((FServerState == TSBServerState.ssApplicationDataTransfer) || FSecureHandshake))
			{
				if (FVersion == 32)
					TLS13SendEncrypted(21, Alert, 0, 2);
				else
					TLS1SendEncrypted(21, Alert, 0, 2,
						FTLS1ServerEpoch);
			}
			else
			{
				// Unencrypted alerts still carry the current server epoch.
				TLS1SendOnRecordLayer(21, Alert, 0, 2,
					FTLS1ServerEpoch);
			}
		}

		/// <summary>
		/// Builds a stateless session ticket: the session state is serialized, HMAC-protected,
		/// AES-CBC encrypted under the pool's stateless keys and stored in FSessionTicket, then
		/// sent with a zero four-byte prefix and a two-byte length.
		/// </summary>
		protected internal void TLS1SendNewSessionTicket()
		{
			byte[] Ticket = null, Payload = null, CertsBuffer = null, TempBuffer = null, Encrypted = null,
				HMACBuf = null, IV = null;
			int i = 0, Len = 0, Pos = 0, TempBufferLen = 0, TempLen = 0, EncryptedLen = 0;
			uint SecondsCount = 0;
			TElHashFunction HMAC = null;
			TElHMACKeyMaterial HMACKeyMaterial = null;
			TElAESSymmetricCrypto Cipher = null;
			TElSymmetricKeyMaterial SymmKeyMaterial = null;
			object Obj = null;

			// The payload opens with a random-length block of random bytes, one length byte
			// followed by Len bytes, so equal sessions do not give tickets of equal size.
			Len = (int) SBRandom.__Global.SBRndGenerate(128);
			SetLength(ref Payload, Len + 1);
			Payload[0] = (byte) Len;
			SBRandom.__Global.SBRndGenerate(Payload, 1, Len);
			Pos = Len + 1;
			// Five bytes follow: the version major and minor, the two cipher-suite bytes and the
			// compression algorithm.
			SetLength(ref Payload, Pos + 5);
			Payload[Pos] = FSSLVersion.Major;
			Payload[Pos + 1] = FSSLVersion.Minor;
			Payload[Pos + 2] = FTLS1SecureParams.CipherSuite.first;
			Payload[Pos + 3] = FTLS1SecureParams.CipherSuite.second;
			Payload[Pos + 4] = (byte) FCompressionAlgorithm;
			Pos += 5;
			// Exactly 48 bytes of the master secret are copied; a shorter MasterSecret array would
			// make this copy fail.
			SetLength(ref Payload, Pos + 48);
			SBMove(FTLS1SecureParams.MasterSecret, 0, Payload, Pos, 48);
			Pos += 48;
			SetLength(ref Payload, Pos + 1);
			// A flag byte records whether client certificates follow: 0 for none, 1 for a
			// certificate list.
			if (FClientCerts.Count == 0)
			{
				Payload[Pos] = 0;
				Pos++;
			}
			else
			{
				Payload[Pos] = 1;
				Pos++;
				SetLength(ref CertsBuffer, 0);
				int stop1315_ = FClientCerts.Count - 1;
				for (i = 0; i <= stop1315_; i++)
				{
					// Each certificate enters CertsBuffer as a three-byte big-endian length
					// followed by its encoding.
					TempLen = (CertsBuffer != null) ? CertsBuffer.Length : 0;

					TempBufferLen = 0;
					// The first call is made with a zero length, and TempBuffer is then sized to
					// the TempBufferLen it reports before the second call writes the encoding.
					FClientCerts[i].SaveToBuffer(ref TempBuffer, ref TempBufferLen);
					SetLength(ref CertsBuffer, TempLen + 3 + TempBufferLen);
					SetLength(ref TempBuffer, TempBufferLen);
					FClientCerts[i].SaveToBuffer(ref TempBuffer, ref TempBufferLen);
					SetLength(ref CertsBuffer, TempLen + 3 + TempBufferLen);
					CertsBuffer[TempLen + 0] = (byte) ((TempBufferLen >> 16) & 255);
					CertsBuffer[TempLen + 1] = (byte) ((TempBufferLen >> 8) & 255);
					CertsBuffer[TempLen + 2] = (byte) (TempBufferLen & 255);
					SBMove(TempBuffer, 0, CertsBuffer, TempLen + 3, TempBufferLen);
				}

				// The whole certificate list also gets a three-byte big-endian length; for
				// example, 1000 bytes is written as 0x00,0x03,0xE8.
				Len = (CertsBuffer != null) ? CertsBuffer.Length : 0;
				SetLength(ref Payload, Pos + 3 + Len);
				Payload[Pos] = (byte) ((Len >> 16) & 255);
				Payload[Pos + 1] = (byte) ((Len >> 8) & 255);
				Payload[Pos + 2] = (byte) (Len & 255);
				SBMove(CertsBuffer, 0, Payload, Pos + 3, Len);
				Pos += Len + 3;
			}

			// The creation time is stored as four big-endian bytes of GetSecondsCount, followed by
			// a second random-length random block.
			SecondsCount = SBSSLCommon.__Global.GetSecondsCount();
			SetLength(ref Payload, Pos + 4);
			Payload[Pos] = (byte) ((SecondsCount >> 24) & 255);
			Payload[Pos + 1] = (byte) ((SecondsCount >> 16) & 255);
			Payload[Pos + 2] = (byte) ((SecondsCount >> 8) & 255);
			Payload[Pos + 3] = (byte) (SecondsCount & 255);
			Pos += 4;
			Len = (int) SBRandom.__Global.SBRndGenerate(128);
			SetLength(ref Payload, Pos + Len + 1);
			Payload[Pos] = (byte) Len;
			SBRandom.__Global.SBRndGenerate(Payload, Pos + 1, Len);
			Pos += Len + 1;
			// FSessionTicket starts as 32 random bytes; bytes 16 to 31 are also used as the AES
			// IV.
			SetLength(ref FSessionTicket, 32);
			SBRandom.__Global.SBRndGenerate(FSessionTicket, 0, 32);
			SetLength(ref IV, 16);
			SBMove(FSessionTicket, 16, IV, 0, 16);
			try
			{
				HMACKeyMaterial = new TElHMACKeyMaterial(null);

				HMACKeyMaterial.Key = FSessionPool.StatelessHMACKey;
				HMAC = new TElHashFunction(29441, HMACKeyMaterial);
				try
				{
					// The HMAC covers the 32 random prefix bytes and then the whole payload, so
					// neither can be changed without the MAC changing.
					HMAC.Update(FSessionTicket, 0, (FSessionTicket != null) ? FSessionTicket.Length : 0);
					HMAC.Update(Payload, 0, (Payload != null) ? Payload.Length : 0);
					HMACBuf = HMAC.Finish();
				}
				finally
				{
					Obj = HMAC;
					SBUtils.__Global.FreeAndNil(ref Obj);
					HMAC = null;
				}
			}
			finally
			{
				Obj = HMACKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Obj);
				HMACKeyMaterial = null;
			}

			// Only the first 20 bytes of the HMAC result are appended, inside the plaintext that
			// gets encrypted.
			SetLength(ref Payload, Pos + 20);
			SBMove(HMACBuf, 0, Payload, Pos, 20);
			try
			{
				SymmKeyMaterial = new TElSymmetricKeyMaterial(null);

				SymmKeyMaterial.Key = FSessionPool.StatelessSymmetricKey;
				SymmKeyMaterial.IV = IV;
				Cipher = new TElAESSymmetricCrypto(28677, TSBSymmetricCryptoMode.cmCBC, null);
				try
				{
					Cipher.KeyMaterial = SymmKeyMaterial;
					Cipher.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
					EncryptedLen = 0;
					// The first Encrypt call, with EncryptedLen at 0, is followed by sizing
					// Encrypted to the length it reports; the second call fills it, and a final
					// SetLength trims to the actual output.
					Cipher.Encrypt(Payload, 0, (Payload != null) ? Payload.Length : 0, ref Encrypted, 0,
						ref EncryptedLen);

					SetLength(ref Encrypted, EncryptedLen);
					Cipher.Encrypt(Payload, 0, (Payload != null) ? Payload.Length : 0, ref Encrypted, 0,
						ref EncryptedLen);

					SetLength(ref Encrypted, EncryptedLen);
				}
				finally
				{
					Obj = Cipher;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Cipher = null;
				}
			}
			finally
			{
				Obj = SymmKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SymmKeyMaterial = null;
			}

			// The ticket body is the 32-byte prefix followed by the ciphertext; the handshake
			// message adds four zero bytes and a two-byte big-endian length ahead of it.
			TempLen = (FSessionTicket != null) ? FSessionTicket.Length : 0;

			SetLength(ref FSessionTicket, TempLen + EncryptedLen);
			SBMove(Encrypted, 0, FSessionTicket, TempLen, EncryptedLen);
			SetLength(ref Ticket, ((FSessionTicket != null) ? FSessionTicket.Length : 0) + 6);
			Ticket[0] = 0x00;
			Ticket[1] = 0x00;
			Ticket[2] = 0x00;
			Ticket[3] = 0x00;
			Ticket[4] = (byte) (((FSessionTicket != null) ? FSessionTicket.Length : 0) >> 8);
			Ticket[5] = (byte) (((FSessionTicket != null) ? FSessionTicket.Length : 0) & 255);
			SBMove(FSessionTicket, 0, Ticket, 6, (FSessionTicket != null) ? FSessionTicket.Length : 0);
			// FSessionTicket is not released here and keeps the ticket for later use; only the
			// temporary buffers are freed.
			TLS1SendOnHandshakeLayer(4, Ticket, 0, (Ticket != null) ? Ticket.Length : 0);
			ReleaseArray(ref Ticket);
			ReleaseArray(ref Payload);
			ReleaseArray(ref Encrypted);
			ReleaseArray(ref HMACBuf);
			ReleaseArray(ref IV);
			ReleaseArray(ref TempBuffer);
		}

		protected internal void TLS1CalculateMasterSecret(byte[] PreMasterSecret)
		{
			byte[] SeedValue = null, Label = null;
			// A pre-master secret shorter than 8 bytes, or null, is not used: the master secret is
			// filled with random bytes instead and the method returns.
			if ((PreMasterSecret != null ? PreMasterSecret.Length : 0) < 8)
			{
				SBRandom.__Global.SBRndGenerate(FTLS1SecureParams.MasterSecret, 0, (FTLS1SecureParams.MasterSecret != null)
					? FTLS1SecureParams.MasterSecret.Length
					: 0);
				return;
			}

			// The extended form is used only when both this side and the peer enabled
			// ExtendedMasterSecret; its seed is a hash of the handshake messages in
			// FHandshakeBufferToSecret rather than the two randoms.
			if (FExtensions.ExtendedMasterSecret.Enabled && FPeerExtensions.ExtendedMasterSecret.Enabled)
			{
				Label = (byte[]) (SBSSLConstants.__Global
					.SB_SSL_EXTENDED_MASTER_SECRET);
				// Unless FVersion is 16, the seed is two hashes of the same handshake data laid
				// side by side, 16 bytes then 20 bytes, giving 36 bytes.
				if (FVersion != 16)
				{
					TElHashFunction hash1 = new TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null),
						hash2 = new TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
					byte[] md5Out, sha1Out;
					object Obj;
					try
					{
						hash1.Update(FHandshakeBufferToSecret, 0, (FHandshakeBufferToSecret != null)
							? FHandshakeBufferToSecret.Length
							: 0);
						hash2.Update(FHandshakeBufferToSecret, 0, (FHandshakeBufferToSecret != null)
							? FHandshakeBufferToSecret.Length
							: 0);
						md5Out = hash1.Finish();
						sha1Out = hash2.Finish();
					}
					finally
					{
						Obj = hash1;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Obj = hash2;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}

					SetLength(ref SeedValue, 36);
					SBMove(md5Out, 0, SeedValue, 0, 16);
					SBMove(sha1Out, 0, SeedValue, 16, 20);
				}
				else
				{
					// With FVersion 16, the seed is one digest made with the cipher suite's PRF
					// hash algorithm.
					TElHashFunction hash =
						new TElHashFunction(FTLS1SecureParams.CipherSuite.PRFHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
					object Obj;
					try
					{
						hash.Update(FHandshakeBufferToSecret, 0, (FHandshakeBufferToSecret != null)
							? FHandshakeBufferToSecret.Length
							: 0);
						SeedValue = hash.Finish();
					}
					finally
					{
						Obj = hash;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
			}
			else
			{
				// The classic seed is 64 bytes: the 32-byte client random followed by the 32-byte
				// server random.
				Label = (byte[]) (SBSSLConstants.__Global.SB_SSL_MASTER_SECRET);
				SetLength(ref SeedValue, 64);
				SBMove(FTLS1SecureParams.ClientRandom, 0, SeedValue, 0, 32);
				SBMove(FTLS1SecureParams.ServerRandom, 0, SeedValue, 32, 32);
			}

			// The PRF works on a clone, and only that clone is released afterwards, so the
			// caller's PreMasterSecret array is left as it was.
			byte[] PMS = CloneArray(PreMasterSecret);
			// 48 bytes are derived and copied into the existing MasterSecret array rather than
			// replacing it.
			var MasterSecret = TLS1PRF(PMS, Label, SeedValue, 48);
			SBMove(MasterSecret, 0, FTLS1SecureParams.MasterSecret, 0, 48);
			ReleaseArray(ref Label);
			ReleaseArray(ref PMS);
			ReleaseArray(ref SeedValue);
			ReleaseArray(ref MasterSecret);
		}

		protected internal void TLS1InitializeKeys()
		{
			// algo keeps 32767 for every suite except ChaCha20-Poly1305; cipherAlgorithm keeps
			// 32767 if no case matches, which then leads to the null-crypto check below.
			int algo = 32767;

			if ((SBDumper.__Global.Dumper != null) && (((long) SBDumper.__Global.Dumper.Level) != (long) SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
					InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1InitializeKeys",
					"Start");
			int cipherAlgorithm = 32767;
			var cipherMode = TSBSymmetricCryptoMode.cmDefault;
			switch (FTLS1SecureParams.CipherSuite.EncryptAlgorithm)
			{
				case SBSSLCommon.TSBEncryptAlgorithm.eaRC4:
					cipherAlgorithm = 28673;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaSeed:
					cipherAlgorithm = 28704;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaDES:
					cipherAlgorithm = 28674;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.ea3DES:
					cipherAlgorithm = 28675;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaIDEA:
					cipherAlgorithm = 28692;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaRC2:
					cipherAlgorithm = 28676;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES128:
					cipherAlgorithm = 28677;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES256:
					cipherAlgorithm = 28679;
					break;

				// Both Camellia key sizes map to the same algorithm code; the key length then
				// comes from the key material.
				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128:
				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256:
					cipherAlgorithm = 28690;
					break;

				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128GCM:
				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256GCM:
					cipherAlgorithm = 28690;
					cipherMode = TSBSymmetricCryptoMode.cmGCM;
					break;

				case SBSSLCommon.TSBEncryptAlgorithm.eaNULL:
					cipherAlgorithm = 28682;
					break;

				case SBSSLCommon.TSBEncryptAlgorithm.eaAES128GCM:
					cipherAlgorithm = 28677;
					cipherMode = TSBSymmetricCryptoMode.cmGCM;
					break;

				case SBSSLCommon.TSBEncryptAlgorithm.eaAES256GCM:
					cipherAlgorithm = 28679;
					cipherMode = TSBSymmetricCryptoMode.cmGCM;
					break;

				case SBSSLCommon.TSBEncryptAlgorithm.eaChaCha20Poly1305:
					cipherAlgorithm = 28708;
					algo = 29462;
					cipherMode = TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
					break;
			}

			// With compression algorithm 1, any old zlib contexts are finalized and fresh ones are
			// created, output at level 9, so no state carries over from earlier keys.
			if (FCompressionAlgorithm == 1)
			{
				if (FZlibInitialized)
					FinalizeZlib();

				SBZlib.__Global.InitializeCompression(ref FTLS1ZlibOutputCtx, 9);
				SBZlib.__Global.InitializeDecompression(ref FTLS1ZlibInputCtx);
				FZlibInitialized = true;
			}

			// Under DTLS the previously saved pair is cleared and the current cryptos are saved
			// before being replaced; plain TLS just resets them.
			if (FUseDTLS)
			{
				ResetPrevCryptos();
				SaveCryptos();
			}
			else
				ResetCryptos();

			try
			{
				var cryptFactory = new TElSymmetricCryptoFactory();
				try
				{
					FInputCrypto = cryptFactory.CreateInstance(cipherAlgorithm, algo, cipherMode);
					FOutputCrypto = cryptFactory.CreateInstance(cipherAlgorithm, algo, cipherMode);
				}
				finally
				{
					object Obj = cryptFactory;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether the error is rethrown; if it is not, the
				// null check that follows handles the failure.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}

			// If either cipher object is missing, the server reports an illegal-parameter error,
			// closes the connection, sets FError and stops.
			if ((FInputCrypto == null) || (FOutputCrypto == null))
			{
				DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
				DoCloseConnection(SBUtils.TSBCloseReason.crError);
				FError = true;
				return;
			}

			try
			{
				FInputKeyMaterial = new TElSymmetricKeyMaterial(null);

				// The input side decrypts what the client writes, so it takes the client write
				// key, and the output side takes the server write key.
				FInputKeyMaterial.Key = FTLS1SecureParams.ClientWriteKey;
				// AEAD suites get no IV here; only non-AEAD suites take the write IV from the key
				// block.
				if (!FTLS1SecureParams.CipherSuite.AEADCipher)
					FInputKeyMaterial.IV = FTLS1SecureParams.ClientWriteIV;

				FOutputKeyMaterial = new TElSymmetricKeyMaterial(null);

				FOutputKeyMaterial.Key = FTLS1SecureParams.ServerWriteKey;
				if (!FTLS1SecureParams.CipherSuite.AEADCipher)
					FOutputKeyMaterial.IV = FTLS1SecureParams.ServerWriteIV;

				FInputCrypto.KeyMaterial = FInputKeyMaterial;
				// No cipher padding is applied at this level for either direction.
				FInputCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
				FOutputCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				FInputCrypto.InitializeDecryption();
				FOutputCrypto.InitializeEncryption();
				// PrevCipherSuite is updated only after both ciphers are fully set up.
				FTLS1SecureParams.PrevCipherSuite = FTLS1SecureParams.CipherSuite;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);

				DoCloseConnection(SBUtils.TSBCloseReason.crError);

				FError = true;
			}
		}

		protected internal void TLS13SendServerHello()
		{
			int Pos = 0, i = 0, ExtensionsSize = 0;
			byte[] Ext1 = null;
			if ((SBDumper.__Global.Dumper != null) && (((long) SBDumper.__Global.Dumper.Level) != (long) SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
					InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS13SendServerHello",
					"Start");
			// The body begins with the two version bytes 3,3 and then 32 bytes of server random,
			// each stored in ServerRandom as well as copied into the message.
			FOutBuffer[0] = 3;
			FOutBuffer[1] = 3;
			for (i = 0; i <= 31; i++)
			{
				FTLS1SecureParams.ServerRandom[i] = (byte) (SBRandom.__Global.SBRndGenerate(255) + 1);
				FOutBuffer[2 + i] = FTLS1SecureParams.ServerRandom[i];
			}

			// Offset 34 is just past the two version bytes and the 32 random bytes; there the
			// session ID length byte goes, followed by the session ID itself.
			Pos = 34;
			FOutBuffer[34] = (byte) ((FTLS1SecureParams.SessionID != null) ? FTLS1SecureParams.SessionID.Length : 0);
			Pos++;
			for (i = 0; i <= ((FTLS1SecureParams.SessionID != null) ? FTLS1SecureParams.SessionID.Length : 0) - 1;
				i++)
			{
				FOutBuffer[Pos] = FTLS1SecureParams.SessionID[i];
				Pos++;
			}

			FOutBuffer[Pos] = FTLS1SecureParams.CipherSuite.first;
			FOutBuffer[Pos + 1] = FTLS1SecureParams.CipherSuite.second;
			Pos += 2;
			// A single zero byte follows the two cipher-suite bytes.
			FOutBuffer[Pos] = 0;
			Pos++;
			// Extension handlers are notified first, so changes they make appear in the bytes
			// written next.
			DoExtensionsPrepared(TSBSSLExtensionDisposition.tedServerHello);
			Ext1 = TLS13WriteExtensions(TSBSSLExtensionDisposition.tedServerHello);
			// When no extensions are produced, two zero bytes stand in as an empty two-byte length
			// field.
			if ((Ext1 != null ? Ext1.Length : 0) == 0)
			{
				Ext1 = GetByteArrayFromBytes(0, 0);
			}

			ExtensionsSize = (Ext1 != null) ? Ext1.Length : 0;
			SBMove(Ext1, 0, FOutBuffer, Pos, ExtensionsSize);
			TLS1SendOnHandshakeLayer(2, FOutBuffer, 0, Pos + ExtensionsSize);
			// The state moves to ssServerHelloSent only after the message is handed to the
			// handshake layer.
			FServerState = TSBServerState.ssServerHelloSent;
		}

		protected internal void TLS13SendEncryptedExtensions()
		{
			int TempLen = 0;
			// An empty result becomes two zero bytes, so the message always carries at least an
			// empty two-byte extensions length.
			byte[] Temp = TLS13WriteExtensions(TSBSSLExtensionDisposition.tedEncryptedExtensions);
			TempLen = (Temp != null) ? Temp.Length : 0;
			if (TempLen == 0)
			{
				TempLen = 2;
				SetLength(ref Temp, TempLen);
				Temp[0] = 0;
				Temp[1] = 0;
			}

			SBMove(Temp, 0, FOutBuffer, 0, TempLen);
			// The body is staged in FOutBuffer and sent as handshake type 8.
			TLS1SendOnHandshakeLayer(8, FOutBuffer, 0, TempLen);
		}
	}
}
