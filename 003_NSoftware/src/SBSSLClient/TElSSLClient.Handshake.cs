using System;
using SBSSLCommon;
using SBSSLConstants;
using SBPublicKeyCrypto;
using SBX509;

namespace SBSSLClient
{
	/// <summary>
	/// The TLS client's handshake layer: reassembly of the server's handshake messages and their
	/// parsers for TLS 1.0-1.2 (RFC 5246 7.4: ServerHello, Certificate, ServerKeyExchange with
	/// ECDHE (RFC 8422 5.4), DHE and RSA parameters, CertificateRequest, ServerHelloDone,
	/// Finished, NewSessionTicket (RFC 5077)) and TLS 1.3 (RFC 8446 4: ServerHello and
	/// HelloRetryRequest, EncryptedExtensions, CertificateRequest, Certificate with its request
	/// context, CertificateVerify, Finished, NewSessionTicket, KeyUpdate), the client's answers
	/// (Certificate, ClientKeyExchange, CertificateVerify, ChangeCipherSpec, Finished) and the
	/// TLS 1.3 key schedule steps (RFC 8446 7.1).
	/// </summary>
	public partial class TElSSLClient
	{
		/// <summary>The SHA-256 of "HelloRetryRequest" that a HelloRetryRequest carries as its random (RFC 8446 4.1.3).</summary>
		protected internal static readonly byte[] TLS13HelloRetryRandom = new byte[] {
			0xCF, 0x21, 0xAD, 0x74, 0xE5, 0x9A, 0x61, 0x11, 0xBE, 0x1D, 0x8C, 0x02, 0x1E, 0x65, 0xB8, 0x91,
			0xC2, 0xA2, 0x11, 0x16, 0x7A, 0xBB, 0x8C, 0x5E, 0x07, 0x9E, 0x09, 0xE2, 0xC8, 0xA8, 0x33, 0x9C };

		protected internal byte[] FTLS13ClientHandshakeSecret;
		protected internal byte[] FTLS13ServerHandshakeSecret;
		protected internal bool FTLS13HelloRetried;
		protected internal bool FTLS13ClientKeysActive;
		protected internal int FServerSigScheme;
		/// <summary>The signature schemes of a TLS 1.3 CertificateRequest (the client's CertificateVerify picks one).</summary>
		protected internal int[] FTLS13RequestSigSchemes;

		/// <summary>Ends the handshake: sends a fatal alert, reports the error and closes.</summary>
		protected internal void TLS1Fail(TSBAlertDescription Alert)
		{
			FNegotiationFailed = true;
			SSLSendAlert(TSBAlertLevel.alFatal, Alert);
			DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(Alert), true, false);
			DoCloseConnection(SBUtils.TSBCloseReason.crError);
		}

		/// <summary>The hash of the negotiated TLS 1.3 suite.</summary>
		protected internal int TLS13HashAlgorithm()
		{
			return SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1CurrentCipherSuite.DigestAlgorithm);
		}

		protected internal int TLS13HashLen()
		{
			return SBHashFunction.TElHashFunction.GetDigestSizeBits(TLS13HashAlgorithm(), (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
		}

		/// <summary>The transcript so far (every handshake message sent or received).</summary>
		protected internal byte[] TLS1Transcript()
		{
			return SBUtils.__Global.CloneArray(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
		}

		/// <summary>
		/// Handshake data from the server: messages (type, 24-bit length, body) may span records
		/// or share one, so an incomplete tail waits in FHandshakeSpool. Each message but
		/// HelloRequest, KeyUpdate and post-handshake NewSessionTicket goes into the transcript
		/// before it is handled, Finished after its verify data is checked.
		/// </summary>
		protected internal void TLS1ParseOnHandshakeLayer(byte[] Data)
		{
			byte[] Buf = SBUtils.__Global.SBConcatArrays(FHandshakeSpool ?? SBUtils.__Global.EmptyArray(), Data ?? SBUtils.__Global.EmptyArray());
			int Index = 0;
			int Hdr = FUseDTLS ? 12 : 4;
			while (Buf.Length - Index >= Hdr && !FSessionClosed && !FNegotiationFailed)
			{
				int Len = (Buf[Index + 1] << 16) | (Buf[Index + 2] << 8) | Buf[Index + 3];
				if (Buf.Length - Index - Hdr < Len)
					break;
				byte Type = Buf[Index];
				byte[] Body = SBUtils.__Global.CloneArray(Buf, Index + Hdr, Len);
				// DTLS keeps the transcript in the TLS form (RFC 6347 4.2.6)
				byte[] Msg = SBUtils.__Global.SBConcatArrays(new byte[] { Type, (byte)(Len >> 16), (byte)(Len >> 8), (byte)Len }, Body);
				Index += Hdr + Len;
				bool PostHandshake = FTLS1State == TSSL3State.st3EncryptedDataTransfer;
				if (Type != 0 && Type != 3 && Type != 20 && Type != 24 && !PostHandshake)
				{
					TLS1EnsureTranscriptRoom(Msg.Length);
					SSL3AddToHash(Msg, 0, Msg.Length);
				}
				if (FVersion == SBSSLConstants.__Global.sbTLS13)
					TLS13HandleMessage(Type, Body, Msg);
				else
					TLS1HandleMessage(Type, Body, Msg);
			}
			FHandshakeSpool = SBUtils.__Global.CloneArray(Buf, Index, Buf.Length - Index);
		}

		protected internal void TLS1HandleMessage(byte Type, byte[] Body, byte[] Msg)
		{
			switch (Type)
			{
				case 0:
					TLS1ParseServerHelloRequest();
					break;
				case 2:
					if (FTLS1State != TSSL3State.st3ClientHelloSent) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS1ParseServerHello(Body);
					break;
				case 3:
					if (!FUseDTLS || FTLS1State != TSSL3State.st3ClientHelloSent || FDTLSHelloVerifyRequestReceived) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					DTLSParseHelloVerifyRequest(Body);
					break;
				case 11:
					if (FTLS1State != TSSL3State.st3ServerHelloReceived) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS1ParseCertificate(Body, 0);
					break;
				case 12:
					if (FTLS1State != TSSL3State.st3CertificateReceived && FTLS1State != TSSL3State.st3ServerHelloReceived) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS1ParseServerKeyExchange(Body);
					break;
				case 13:
					TLS1ParseCertificateRequest(Body);
					break;
				case 14:
					TLS1ParseServerHelloDone();
					break;
				case 4:
					TLS1ParseNewSessionTicket(Body);
					break;
				case 20:
					TLS1ParseServerFinished(Body, Msg);
					break;
				default:
					TLS1Fail(TSBAlertDescription.adUnexpectedMessage);
					break;
			}
		}

		/// <summary>
		/// A DTLS HelloVerifyRequest (RFC 6347 4.2.1): server_version and a cookie of at most 255
		/// bytes; the ClientHello goes out again with the cookie, and neither the first ClientHello
		/// nor the HelloVerifyRequest stays in the transcript.
		/// </summary>
		protected internal void DTLSParseHelloVerifyRequest(byte[] Body)
		{
			if (Body.Length < 3 || Body[2] != Body.Length - 3)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			FDTLSHelloVerifyRequestReceived = true;
			FDTLSCookie = SBUtils.__Global.CloneArray(Body, 3, Body.Length - 3);
			FByteHandshakeBufferIndex = 0;
			DTLSInitFlight();
			TLS1SendClientHello(true);
			DTLSFlushFlight();
		}

		/// <summary>A HelloRequest (RFC 5246 7.4.1.1): renegotiate when allowed, else a no_renegotiation warning.</summary>
		protected internal void TLS1ParseServerHelloRequest()
		{
			if (FTLS1State != TSSL3State.st3EncryptedDataTransfer)
				return;
			if (DoRenegotiationRequest())
			{
				FRenegotiating = true;
				FByteHandshakeBufferIndex = 0;
				TLS1SendClientHello(false);
			}
			else
			{
				TLS1SendAlert(TSBAlertLevel.alWarning, TSBAlertDescription.adNoRenegotiation);
				DoError(ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adNoRenegotiation), false, false);
			}
		}

		/// <summary>
		/// The ServerHello (RFC 5246 7.4.1.3, RFC 8446 4.1.3): version (supported_versions
		/// decides TLS 1.3), random, session id, the chosen suite (one offered), null compression
		/// and the extensions. A TLS 1.3 reply goes on to the key schedule; a random equal to the
		/// HelloRetryRequest value makes it a HelloRetryRequest.
		/// </summary>
		protected internal void TLS1ParseServerHello(byte[] Body)
		{
			int Len = Body.Length;
			if (Len < 38) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			byte Major = Body[0], Minor = Body[1];
			byte[] Random = SBUtils.__Global.CloneArray(Body, 2, 32);
			int SidLen = Body[34];
			if (SidLen > 32 || 35 + SidLen + 3 > Len) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			byte[] Sid = SBUtils.__Global.CloneArray(Body, 35, SidLen);
			int i = 35 + SidLen;
			byte First = Body[i], Second = Body[i + 1];
			byte Compression = Body[i + 2];
			i += 3;
			byte[] Exts = SBUtils.__Global.EmptyArray();
			if (i < Len)
			{
				if (Len - i < 2) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
				int ExtLen = (Body[i] << 8) | Body[i + 1];
				if (ExtLen != Len - i - 2) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
				Exts = SBUtils.__Global.CloneArray(Body, i + 2, ExtLen);
			}
			// an SSL 3.0 answer to a hello that also offered SSL 3.0 goes to the SSL 3.0 parser (RFC 6101 E)
			if (Major == 3 && Minor == 0 && VersionEnabled(SBSSLConstants.__Global.sbSSL3) && !FUseDTLS)
			{
				FSSL3ClientRandom = FTLS1ClientRandom;
				SSL3ParseServerHello(Body);
				return;
			}
			bool Retry = SBUtils.__Global.CompareMem(Random, 0, TLS13HelloRetryRandom, 0, 32);
			int Selected = (Major << 8) | Minor;
			FPeerExtensions.Clear();
			FPeerExtensions.DisableAll();
			if (!TLS1ParseServerExtensions(Exts, ref Selected, Retry))
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			short Ver;
			switch (Selected)
			{
				case 0x0304: Ver = SBSSLConstants.__Global.sbTLS13; break;
				case 0x0303: Ver = SBSSLConstants.__Global.sbTLS12; break;
				case 0x0302: Ver = SBSSLConstants.__Global.sbTLS11; break;
				case 0x0301: Ver = SBSSLConstants.__Global.sbTLS1; break;
				case 0xFEFD: Ver = SBSSLConstants.__Global.sbTLS12; break;
				case 0xFEFF: Ver = SBSSLConstants.__Global.sbTLS11; break;
				default: Ver = 0; break;
			}
			if (FUseDTLS && (Major != 0xFE))
				Ver = 0;
			if (Ver == 0 || !VersionEnabled(Ver) || (Ver == SBSSLConstants.__Global.sbTLS13 && Major != 3))
			{
				TLS1Fail(TSBAlertDescription.adProtocolVersion);
				return;
			}
			// RFC 8446 4.1.3: a TLS 1.3 client told a lower version checks the downgrade sentinel
			if (Ver != SBSSLConstants.__Global.sbTLS13 && VersionEnabled(SBSSLConstants.__Global.sbTLS13)
				&& Random[24] == 0x44 && Random[25] == 0x4F && Random[26] == 0x57 && Random[27] == 0x4E && Random[28] == 0x47 && Random[29] == 0x52
				&& Random[30] == 0x44 && (Random[31] == 0 || Random[31] == 1))
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			int SuiteIndex = -1;
			for (int j = 0; j < FTLS1CipherSuites.Length; j++)
				if (FTLS1CipherSuites[j].First == First && FTLS1CipherSuites[j].Second == Second)
					SuiteIndex = j;
			if (SuiteIndex < 0 || Compression != 0 || (Ver == SBSSLConstants.__Global.sbTLS13) != IsTLS13CipherSuite(FTLS1CipherSuites[SuiteIndex].Index))
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			if (FTLS13HelloRetried && Ver == SBSSLConstants.__Global.sbTLS13 && !Retry && FTLS1CurrentCipherSuite.Index != FTLS1CipherSuites[SuiteIndex].Index)
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			FTLS1CurrentCipherSuite = FTLS1CipherSuites[SuiteIndex];
			FVersion = Ver;
			FSSLServerVersion = new TSSLVersion { Major = Major, Minor = Minor };
			if (Ver == SBSSLConstants.__Global.sbTLS13)
				FSSLVersion = new TSSLVersion { Major = 3, Minor = 4 };
			else if (!FUseDTLS)
				FSSLVersion = new TSSLVersion { Major = 3, Minor = Minor };
			if (Retry)
			{
				TLS13ParseHelloRetryRequest();
				return;
			}
			FTLS1ServerRandom = Random;
			FTLS1SessionID = Sid;
			FTLS1State = TSSL3State.st3ServerHelloReceived;
			if (Ver == SBSSLConstants.__Global.sbTLS13)
			{
				TLS13ProcessServerHello();
				return;
			}
			if (FPeerExtensions.RenegotiationInfo.Enabled)
			{
				// RFC 5746 3.4/3.5: empty on a first handshake, client + server verify data on a renegotiation
				byte[] Expected = FRenegotiating ? SBUtils.__Global.SBConcatArrays(FLastClientVerify, FLastServerVerify) : SBUtils.__Global.EmptyArray();
				byte[] Got = FPeerExtensions.RenegotiationInfo.Info ?? SBUtils.__Global.EmptyArray();
				if (Got.Length != Expected.Length || (Got.Length > 0 && !SBUtils.__Global.CompareMem(Got, 0, Expected, 0, Got.Length)))
				{
					TLS1Fail(TSBAlertDescription.adHandshakeFailure);
					return;
				}
			}
			FKeyAvailable = false;
		}

		/// <summary>
		/// Reads the extensions of a ServerHello or EncryptedExtensions into PeerExtensions:
		/// renegotiation_info, extended_master_secret, ec_point_formats, ALPN, supported_versions
		/// (Selected), key_share (TLS 1.3; a HelloRetryRequest names only the group) and cookie.
		/// False when an extension is cut or repeated.
		/// </summary>
		protected internal bool TLS1ParseServerExtensions(byte[] Exts, ref int Selected, bool Retry)
		{
			int i = 0;
			System.Collections.Generic.HashSet<int> Seen = new System.Collections.Generic.HashSet<int>();
			while (i < Exts.Length)
			{
				if (Exts.Length - i < 4)
					return false;
				int Type = (Exts[i] << 8) | Exts[i + 1];
				int Len = (Exts[i + 2] << 8) | Exts[i + 3];
				i += 4;
				if (Exts.Length - i < Len || !Seen.Add(Type))
					return false;
				byte[] D = SBUtils.__Global.CloneArray(Exts, i, Len);
				i += Len;
				switch (Type)
				{
					case 0xFF01:
						if (Len < 1 || D[0] != Len - 1) return false;
						FPeerExtensions.RenegotiationInfo.Enabled = true;
						FPeerExtensions.RenegotiationInfo.Info = SBUtils.__Global.CloneArray(D, 1, Len - 1);
						break;
					case 23:
						FPeerExtensions.ExtendedMasterSecret.Enabled = true;
						break;
					case 11:
						FPeerExtensions.ECPoints.Enabled = true;
						break;
					case 0:
						FPeerExtensions.ServerName.Enabled = true;
						break;
					case 16:
						if (Len < 3 || ((D[0] << 8) | D[1]) != Len - 2 || D[2] != Len - 3) return false;
						FPeerExtensions.AppLayerProtocolNegotiation.Enabled = true;
						FPeerExtensions.AppLayerProtocolNegotiation.ProtocolList.Clear();
						FPeerExtensions.AppLayerProtocolNegotiation.ProtocolList.Add(SBUtils.__Global.CloneArray(D, 3, Len - 3));
						break;
					case 43:
						if (Len != 2) return false;
						FPeerExtensions.SupportedVersions.Enabled = true;
						Selected = (D[0] << 8) | D[1];
						break;
					case 51:
						FPeerExtensions.KeyShare.Enabled = true;
						if (Retry)
						{
							if (Len != 2) return false;
							FTLS13RetryGroup = (D[0] << 8) | D[1];
						}
						else
						{
							if (Len < 4 || ((D[2] << 8) | D[3]) != Len - 4) return false;
							FPeerExtensions.KeyShare.Share.NamedGroup = (D[0] << 8) | D[1];
							FPeerExtensions.KeyShare.Share.Share = SBUtils.__Global.CloneArray(D, 4, Len - 4);
						}
						break;
					case 44:
						if (Len < 2 || ((D[0] << 8) | D[1]) != Len - 2) return false;
						FExtensions.Cookie.Cookie = SBUtils.__Global.CloneArray(D, 2, Len - 2);
						break;
					case 10:
						FPeerExtensions.ECCurves.Enabled = true;
						break;
					case 42:
						FPeerExtensions.EarlyData = true;
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// A HelloRetryRequest (RFC 8446 4.1.4): only once, for a group offered and not already
		/// shared; the transcript restarts with message_hash(ClientHello1) followed by the
		/// HelloRetryRequest, and the second ClientHello goes out.
		/// </summary>
		protected internal void TLS13ParseHelloRetryRequest()
		{
			if (FTLS13HelloRetried || FTLS13RetryGroup == 0 || Array.IndexOf(TLS1OfferedGroups(), FTLS13RetryGroup) < 0)
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			for (int j = 0; j < FKeyShareInfos.Count; j++)
				if (((TElSSLKeyShareInfo)FKeyShareInfos[j]).KexAlgorithm == FTLS13RetryGroup)
				{
					TLS1Fail(TSBAlertDescription.adIllegalParameter);
					return;
				}
			FTLS13HelloRetried = true;
			// the last message in the buffer is the HelloRetryRequest, the first the ClientHello
			int ChLen = 4 + ((FByteHandshakeBuffer[1] << 16) | (FByteHandshakeBuffer[2] << 8) | FByteHandshakeBuffer[3]);
			byte[] Hrr = SBUtils.__Global.CloneArray(FByteHandshakeBuffer, ChLen, FByteHandshakeBufferIndex - ChLen);
			byte[] ChHash = SBHashFunction.TElHashFunction.Hash(TLS13HashAlgorithm(), FByteHandshakeBuffer, 0, ChLen);
			FByteHandshakeBufferIndex = 0;
			byte[] Synthetic = SBUtils.__Global.SBConcatArrays(new byte[] { 254, 0, 0, (byte)ChHash.Length }, ChHash);
			SSL3AddToHash(Synthetic, 0, Synthetic.Length);
			SSL3AddToHash(Hrr, 0, Hrr.Length);
			TLS1SendClientHello(true);
		}

		/// <summary>
		/// TLS 1.3 after the ServerHello: the (EC)DHE secret from the server's share and ours of
		/// the same group, the handshake secret, the client and server handshake traffic
		/// secrets over ClientHello..ServerHello; the server's records are read with its
		/// handshake keys from here on.
		/// </summary>
		protected internal void TLS13ProcessServerHello()
		{
			TElSSLKeyShare Remote = FPeerExtensions.KeyShare.Share;
			if (!FPeerExtensions.KeyShare.Enabled || Remote == null || Remote.Share == null)
			{
				TLS1Fail(TSBAlertDescription.adHandshakeFailure);
				return;
			}
			TElSSLKeyShareInfo Local = null;
			for (int j = 0; j < FKeyShareInfos.Count; j++)
				if (((TElSSLKeyShareInfo)FKeyShareInfos[j]).KexAlgorithm == Remote.NamedGroup)
					Local = (TElSSLKeyShareInfo)FKeyShareInfos[j];
			if (Local == null)
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			byte[] Shared;
			try
			{
				bool Ffdhe = Remote.NamedGroup >= 256 && Remote.NamedGroup <= 260;
				if ((Remote.NamedGroup == 29 && Remote.Share.Length != 32) || (Remote.NamedGroup == 30 && Remote.Share.Length != 56)
					|| (!Ffdhe && Remote.NamedGroup != 29 && Remote.NamedGroup != 30 && (Remote.Share.Length == 0 || Remote.Share[0] != 4)))
				{
					TLS1Fail(TSBAlertDescription.adIllegalParameter);
					return;
				}
				Remote.FShare = Remote.Share;
				Shared = TLS1SharedSecret(Local, Remote);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			int H = TLS13HashAlgorithm();
			FTLS13DHESecret = Shared;
			byte[] HS = TLS13DerivePrincipalSecret(TSBTLS13SecrecyLevel.slHandshake, H, null, Shared);
			byte[] Msgs = TLS1Transcript();
			FTLS13ClientHandshakeSecret = TLS13DeriveSecret(H, HS, SBStrUtils.__Global.StrToUTF8("c hs traffic"), Msgs);
			FTLS13ServerHandshakeSecret = TLS13DeriveSecret(H, HS, SBStrUtils.__Global.StrToUTF8("s hs traffic"), Msgs);
			TLS13InstallServerKeys(H, FTLS13ServerHandshakeSecret);
			FTLS13CertReqCtx = SBUtils.__Global.EmptyArray();
			FCertificateRequestReceived = false;
		}

		protected internal void TLS13HandleMessage(byte Type, byte[] Body, byte[] Msg)
		{
			switch (Type)
			{
				case 2:
					// the ServerHello answering the second ClientHello
					if (FTLS1State != TSSL3State.st3ClientHelloSent) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS1ParseServerHello(Body);
					break;
				case 8:
					if (FTLS1State != TSSL3State.st3ServerHelloReceived || FInputCrypto == null) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS13ParseEncryptedExtensions(Body);
					break;
				case 13:
					if (FTLS1State == TSSL3State.st3EncryptedDataTransfer) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS13ParseCertificateRequest(Body);
					break;
				case 11:
					if (FTLS1State != TSSL3State.st3ServerHelloReceived) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS13ParseCertificate(Body);
					break;
				case 15:
					if (FTLS1State != TSSL3State.st3CertificateReceived) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS13ParseCertificateVerify(Body, Msg);
					break;
				case 20:
					TLS13ParseServerFinished(Body, Msg);
					break;
				case 4:
					if (FTLS1State != TSSL3State.st3EncryptedDataTransfer) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS13ParseNewSessionTicket(Body);
					break;
				case 24:
					if (FTLS1State != TSSL3State.st3EncryptedDataTransfer) { TLS1Fail(TSBAlertDescription.adUnexpectedMessage); return; }
					TLS13ParseKeyUpdate(Body);
					break;
				default:
					TLS1Fail(TSBAlertDescription.adUnexpectedMessage);
					break;
			}
		}

		/// <summary>EncryptedExtensions (RFC 8446 4.3.1): a 16-bit list of extensions (ALPN, server_name, early_data ...).</summary>
		protected internal void TLS13ParseEncryptedExtensions(byte[] Body)
		{
			if (Body.Length < 2 || ((Body[0] << 8) | Body[1]) != Body.Length - 2)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			int Dummy = 0;
			if (!TLS1ParseServerExtensions(SBUtils.__Global.CloneArray(Body, 2, Body.Length - 2), ref Dummy, false) || Dummy != 0)
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
		}

		/// <summary>
		/// A TLS 1.3 CertificateRequest (RFC 8446 4.3.2): the request context (echoed in the
		/// client's Certificate), then extensions: signature_algorithms and certificate_authorities.
		/// </summary>
		protected internal void TLS13ParseCertificateRequest(byte[] Body)
		{
			if (Body.Length < 1 || Body[0] + 3 > Body.Length)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			int CtxLen = Body[0];
			FTLS13CertReqCtx = SBUtils.__Global.CloneArray(Body, 1, CtxLen);
			FTLS13RequestSigSchemes = new int[0];
			int i = 1 + CtxLen;
			int ExtLen = (Body[i] << 8) | Body[i + 1];
			i += 2;
			if (ExtLen != Body.Length - i)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			int End = i + ExtLen;
			while (i + 4 <= End)
			{
				int T = (Body[i] << 8) | Body[i + 1];
				int L = (Body[i + 2] << 8) | Body[i + 3];
				i += 4;
				if (L > End - i) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
				if (T == 47 && !ProcessAcceptableCAs(Body, i, L)) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
				if (T == 13)
				{
					if (L < 2 || ((Body[i] << 8) | Body[i + 1]) != L - 2 || (L & 1) != 0) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
					FTLS13RequestSigSchemes = new int[(L - 2) / 2];
					for (int k = 0; k < FTLS13RequestSigSchemes.Length; k++)
						FTLS13RequestSigSchemes[k] = (Body[i + 2 + 2 * k] << 8) | Body[i + 3 + 2 * k];
				}
				i += L;
			}
			FCertificateRequestReceived = true;
		}

		/// <summary>
		/// The server's certificate list: DER certificates with 24-bit lengths (TLS 1.3 entries
		/// also carry 16-bit-length extensions), the server's own first. The chain is validated
		/// (the validator or the OnCertificateValidate handler) and the key of the first taken.
		/// </summary>
		protected internal bool TLS1LoadServerChain(byte[] Body, int Start, bool Tls13)
		{
			int Len = Body.Length - Start;
			if (Len < 3 || ((Body[Start] << 16) | (Body[Start + 1] << 8) | Body[Start + 2]) != Len - 3)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return false;
			}
			object o = FChain;
			SBUtils.__Global.FreeAndNil(ref o);
			FChain = new TElX509CertificateChain(null);
			int i = Start + 3;
			byte[] First = null;
			while (i < Body.Length)
			{
				if (Body.Length - i < 3) { TLS1Fail(TSBAlertDescription.adDecodeError); return false; }
				int CertLen = (Body[i] << 16) | (Body[i + 1] << 8) | Body[i + 2];
				i += 3;
				if (CertLen == 0 || CertLen > Body.Length - i) { TLS1Fail(TSBAlertDescription.adDecodeError); return false; }
				byte[] Der = SBUtils.__Global.CloneArray(Body, i, CertLen);
				i += CertLen;
				if (Tls13)
				{
					if (Body.Length - i < 2) { TLS1Fail(TSBAlertDescription.adDecodeError); return false; }
					int ExtLen = (Body[i] << 8) | Body[i + 1];
					i += 2 + ExtLen;
					if (i > Body.Length) { TLS1Fail(TSBAlertDescription.adDecodeError); return false; }
				}
				TElX509Certificate Cert = new TElX509Certificate(null);
				try
				{
					Cert.LoadFromBuffer(Der);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					Cert.Free();
					TLS1Fail(TSBAlertDescription.adBadCertificate);
					return false;
				}
				FChain.Add(Cert, true);
				if (First == null)
					First = Der;
			}
			if (First == null)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return false;
			}
			TSBCertificateValidity Validity = TSBCertificateValidity.cvInvalid;
			int Reason = 0;
			ProcessServerChain(FChain, ref Validity, ref Reason);
			if (Validity != TSBCertificateValidity.cvOk)
			{
				TLS1Fail(SBSSLCommon.__Global.GetAlertDescriptionFromValidityReason(Reason));
				return false;
			}
			TLS1TakeServerKey(FChain[0]);
			return !FNegotiationFailed && !FSessionClosed;
		}

		/// <summary>
		/// The server certificate's key goes into the key slot of its kind (RSA, EC, DSA, DH), chosen
		/// by the key material's class.
		/// </summary>
		protected internal void TLS1TakeServerKey(TElX509Certificate Cert)
		{
			TElPublicKeyMaterial Key = Cert.KeyMaterial;
			FCertHashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Cert.SignatureAlgorithm);
			FKeyAvailable = false;
			if (Key is TElRSAKeyMaterial)
			{
				FRSAParams.Assign(Key);
				FKeyAvailable = true;
			}
			else if (Key is TElECKeyMaterial)
			{
				FECParams.Assign(Key);
				FKeyAvailable = true;
			}
			else if (Key is TElDSAKeyMaterial)
				FDSSParams.Assign(Key);
			else if (Key is TElDHKeyMaterial)
				FDHParams.Assign(Key);
		}

		/// <summary>The TLS 1.0-1.2 Certificate message (RFC 5246 7.4.2).</summary>
		protected internal void TLS1ParseCertificate(byte[] Body, int Start)
		{
			if (TLS1LoadServerChain(Body, Start, false))
				FTLS1State = TSSL3State.st3CertificateReceived;
		}

		/// <summary>The TLS 1.3 Certificate message (RFC 8446 4.4.2): an empty request context, then the list.</summary>
		protected internal void TLS13ParseCertificate(byte[] Body)
		{
			if (Body.Length < 1 || Body[0] != 0)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			if (TLS1LoadServerChain(Body, 1, true))
			{
				FTLS13CertVerifyHandshakeHash = SBHashFunction.TElHashFunction.Hash(TLS13HashAlgorithm(), FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
				FTLS1State = TSSL3State.st3CertificateReceived;
			}
		}

		/// <summary>
		/// Verifies a signature of the server's certificate key over Data: RSA PKCS#1 v1.5 (TLS
		/// 1.2 with DigestInfo; before 1.2 over MD5|SHA-1 without it), RSA-PSS (salt = hash
		/// length), ECDSA (DER signature). Scheme is a TLS 1.2/1.3 signature scheme, or -1 for the
		/// pre-1.2 forms.
		/// </summary>
		protected internal bool TLS1VerifyServerSignature(int Scheme, byte[] Data, byte[] Signature)
		{
			if (FChain == null || FChain.Count == 0)
				return false;
			TElPublicKeyMaterial Key = FChain[0].KeyMaterial;
			int HashAlg;
			switch (Scheme >> 8)
			{
				case 1: HashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_MD5; break;
				case 2: HashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1; break;
				case 3: HashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA224; break;
				case 4: HashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256; break;
				case 5: HashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA384; break;
				case 6: HashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512; break;
				default: HashAlg = 0; break;
			}
			bool Pss = Scheme >= 0x0804 && Scheme <= 0x080B && Scheme != 0x0807 && Scheme != 0x0808;
			if (Pss)
				HashAlg = (Scheme == 0x0804 || Scheme == 0x0809) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256
					: (Scheme == 0x0805 || Scheme == 0x080A) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA384 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
			TElPublicKeyCrypto Crypto = null;
			try
			{
				if (Key is TElRSAKeyMaterial)
				{
					if (Scheme >= 0 && !Pss && (Scheme & 0xFF) != 1)
						return false;
					TElRSAPublicKeyCrypto Rsa = new TElRSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
					Crypto = Rsa;
					Rsa.KeyMaterial = Key;
					if (Pss)
					{
						Rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
						Rsa.HashAlgorithm = HashAlg;
						Rsa.SaltSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
					}
					else if (Scheme < 0)
					{
						// RFC 5246 A.7 / RFC 4346 7.4.3: MD5 and SHA-1 digests, signed without DigestInfo
						byte[] Md5 = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, Data, 0, Data.Length);
						byte[] Sha = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, Data, 0, Data.Length);
						Data = SBUtils.__Global.SBConcatArrays(Md5, Sha);
						Rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						Rsa.UseAlgorithmPrefix = false;
						Rsa.InputIsHash = true;
					}
					else
					{
						Rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						Rsa.HashAlgorithm = HashAlg;
					}
				}
				else if (Key is TElECKeyMaterial)
				{
					if (Scheme >= 0 && (Scheme & 0xFF) != 3)
						return false;
					if (Scheme < 0)
						HashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
					TElECDSAPublicKeyCrypto Ec = new TElECDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
					Crypto = Ec;
					Ec.KeyMaterial = Key;
					Ec.HashAlgorithm = HashAlg;
				}
				else
					return false;
				return Crypto.VerifyDetached(Data, 0, Data.Length, Signature, 0, Signature.Length) == TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return false;
			}
			finally
			{
				if (Crypto != null)
					Crypto.Free();
			}
		}

		/// <summary>
		/// The signature of a ServerKeyExchange over client_random | server_random | Params
		/// (RFC 5246 7.4.3): TLS 1.2 prefixes it with the hash/signature pair. Index points at
		/// the signature part; false when it is cut or does not verify.
		/// </summary>
		protected internal bool TLS1CheckKeyExchangeSignature(byte[] Buffer, int ParamsStart, int Index, int End)
		{
			int Scheme = -1;
			if (FVersion == SBSSLConstants.__Global.sbTLS12)
			{
				if (End - Index < 2)
					return false;
				Scheme = (Buffer[Index] << 8) | Buffer[Index + 1];
				if (Array.IndexOf(TLS1OfferedSigSchemes(), Scheme) < 0)
					return false;
				Index += 2;
			}
			if (End - Index < 2)
				return false;
			int SigLen = (Buffer[Index] << 8) | Buffer[Index + 1];
			if (SigLen != End - Index - 2)
				return false;
			byte[] ClientRandom = (FVersion == SBSSLConstants.__Global.sbSSL3) ? FSSL3ClientRandom : FTLS1ClientRandom;
			byte[] ServerRandom = (FVersion == SBSSLConstants.__Global.sbSSL3) ? FSSL3ServerRandom : FTLS1ServerRandom;
			byte[] Signed = SBUtils.__Global.SBConcatArrays(ClientRandom, ServerRandom);
			Signed = SBUtils.__Global.SBConcatArrays(Signed, SBUtils.__Global.CloneArray(Buffer, ParamsStart, (Scheme >= 0 ? Index - 2 : Index) - ParamsStart));
			FServerSigScheme = Scheme;
			return TLS1VerifyServerSignature(Scheme, Signed, SBUtils.__Global.CloneArray(Buffer, Index + 2, SigLen));
		}

		/// <summary>
		/// The server's DH parameters (RFC 5246 7.4.3 ServerDHParams: dh_p, dh_g, dh_Ys, each with
		/// a 16-bit length) and their signature (none for anonymous DH); loaded into the DH key
		/// material the ClientKeyExchange uses.
		/// </summary>
		protected internal void SSLParseDHEKeyExchange(byte[] Buffer, int Index, int Len)
		{
			int End = Index + Len;
			int i = Index;
			int[] Starts = new int[3];
			int[] Lens = new int[3];
			for (int k = 0; k < 3; k++)
			{
				if (End - i < 2) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
				Lens[k] = (Buffer[i] << 8) | Buffer[i + 1];
				Starts[k] = i + 2;
				i += 2 + Lens[k];
				if (i > End || Lens[k] == 0) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			}
			TSSL3CipherSuite Suite = (FVersion == SBSSLConstants.__Global.sbSSL3) ? FSSL3CurrentCipherSuite : FTLS1CurrentCipherSuite;
			if (Suite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaDHanon && !TLS1CheckKeyExchangeSignature(Buffer, Index, i, End))
			{
				TLS1Fail(TSBAlertDescription.adDecryptError);
				return;
			}
			FDHParams.LoadPublic(Buffer, Starts[0], Lens[0], Buffer, Starts[1], Lens[1], Buffer, Starts[2], Lens[2]);
		}

		/// <summary>
		/// A temporary RSA key of the server (RFC 4346 7.4.3 ServerRSAParams: modulus, exponent,
		/// then the signature); it replaces the certificate key for the key exchange.
		/// </summary>
		protected internal void SSLParseRSAKeyExchange(byte[] Buffer, int Index, int Len)
		{
			int End = Index + Len;
			if (Len < 4) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			int ModLen = (Buffer[Index] << 8) | Buffer[Index + 1];
			int i = Index + 2 + ModLen;
			if (i + 2 > End) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			int ExpLen = (Buffer[i] << 8) | Buffer[i + 1];
			int ExpStart = i + 2;
			i = ExpStart + ExpLen;
			if (i > End || ModLen == 0 || ExpLen == 0) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			if (!TLS1CheckKeyExchangeSignature(Buffer, Index, i, End))
			{
				TLS1Fail(TSBAlertDescription.adDecryptError);
				return;
			}
			FRSAParams.LoadPublic(Buffer, Index + 2, ModLen, Buffer, ExpStart, ExpLen);
			FKeyAvailable = true;
		}

		/// <summary>
		/// ServerECDHParams (RFC 8422 5.4): curve_type named_curve (3), a group the client
		/// offered, the server's point (uncompressed, or 32 bytes for x25519), then the signature.
		/// </summary>
		protected internal void SSLParseECDHEKeyExchange(byte[] Buffer, int Index, int Len)
		{
			int End = Index + Len;
			if (Len < 4 || Buffer[Index] != 3) { TLS1Fail(TSBAlertDescription.adIllegalParameter); return; }
			int Group = (Buffer[Index + 1] << 8) | Buffer[Index + 2];
			int PointLen = Buffer[Index + 3];
			int i = Index + 4 + PointLen;
			if (i > End || PointLen == 0) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			if (Array.IndexOf(TLS1OfferedGroups(), Group) < 0 || (Group == 29 && PointLen != 32) || (Group == 30 && PointLen != 56) || (Group != 29 && Group != 30 && Buffer[Index + 4] != 4))
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			if (FTLS1CurrentCipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaECDH_anon && !TLS1CheckKeyExchangeSignature(Buffer, Index, i, End))
			{
				TLS1Fail(TSBAlertDescription.adDecryptError);
				return;
			}
			FECCurve = Group;
			FECKey = SBUtils.__Global.CloneArray(Buffer, Index + 4, PointLen);
		}

		/// <summary>The TLS ServerKeyExchange, by the suite's key exchange.</summary>
		protected internal void TLS1ParseServerKeyExchange(byte[] Body)
		{
			switch (FTLS1CurrentCipherSuite.KeyExchangeAlgorithm)
			{
				case TSBKeyExchangeAlgorithm.kaECDHE_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_RSA:
				case TSBKeyExchangeAlgorithm.kaECDH_anon:
					SSLParseECDHEKeyExchange(Body, 0, Body.Length);
					break;
				case TSBKeyExchangeAlgorithm.kaDHE:
				case TSBKeyExchangeAlgorithm.kaDHanon:
					SSLParseDHEKeyExchange(Body, 0, Body.Length);
					break;
				case TSBKeyExchangeAlgorithm.kaRSA:
					SSLParseRSAKeyExchange(Body, 0, Body.Length);
					break;
				default:
					TLS1Fail(TSBAlertDescription.adUnexpectedMessage);
					return;
			}
			if (!FNegotiationFailed)
				FTLS1State = TSSL3State.st3ServerKeyExchangeReceived;
		}

		/// <summary>
		/// The TLS 1.0-1.2 CertificateRequest (RFC 5246 7.4.4): certificate types, (TLS 1.2)
		/// the signature schemes the server takes — the first one usable with SHA-2 or SHA-1
		/// picks the client's CertificateVerify hash — and the acceptable CAs.
		/// </summary>
		protected internal void TLS1ParseCertificateRequest(byte[] Body)
		{
			if (Body.Length < 1 || Body[0] + 1 > Body.Length) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			int i = 1 + Body[0];
			if (FVersion == SBSSLConstants.__Global.sbTLS12)
			{
				if (Body.Length - i < 2) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
				int L = (Body[i] << 8) | Body[i + 1];
				i += 2;
				if (L > Body.Length - i || (L & 1) != 0) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
				FClientCertHashAlgorithm = 32767;
				for (int k = 0; k < L && FClientCertHashAlgorithm == 32767; k += 2)
				{
					switch (Body[i + k])
					{
						case 2: FClientCertHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1; break;
						case 4: FClientCertHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256; break;
						case 5: FClientCertHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA384; break;
						case 6: FClientCertHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512; break;
					}
				}
				i += L;
			}
			if (!ProcessAcceptableCAs(Body, i, Body.Length - i))
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			FCertificateRequestReceived = true;
		}

		/// <summary>
		/// The hash of the client's TLS 1.2 CertificateVerify: the one picked from the server's
		/// CertificateRequest, SHA-256 when none was picked.
		/// </summary>
		protected internal int gos(int ClientCertHashAlgorithm)
		{
			return (ClientCertHashAlgorithm == 32767 || ClientCertHashAlgorithm == 0) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256 : ClientCertHashAlgorithm;
		}

		/// <summary>
		/// ServerHelloDone (RFC 5246 7.4.5) and the client's flight: Certificate when asked,
		/// ClientKeyExchange, CertificateVerify when a certificate with a key was sent,
		/// ChangeCipherSpec and Finished.
		/// </summary>
		protected internal void TLS1ParseServerHelloDone()
		{
			TSBKeyExchangeAlgorithm Kex = FTLS1CurrentCipherSuite.KeyExchangeAlgorithm;
			bool NeedsSke = Kex == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA || Kex == TSBKeyExchangeAlgorithm.kaECDHE_RSA || Kex == TSBKeyExchangeAlgorithm.kaDHE
				|| Kex == TSBKeyExchangeAlgorithm.kaDHanon || Kex == TSBKeyExchangeAlgorithm.kaECDH_anon;
			if ((NeedsSke && FTLS1State != TSSL3State.st3ServerKeyExchangeReceived)
				|| (!NeedsSke && FTLS1State != TSSL3State.st3CertificateReceived && FTLS1State != TSSL3State.st3ServerKeyExchangeReceived))
			{
				TLS1Fail(TSBAlertDescription.adUnexpectedMessage);
				return;
			}
			FTLS1State = TSSL3State.st3ServerHelloDoneReceived;
			if (FCertificateRequestReceived)
			{
				RequestCertificateChain();
				TLS1SendClientCertificate();
			}
			TLS1SendClientKeyExchange();
			if (FNegotiationFailed)
				return;
			if (FCertificateRequestReceived && FClientCertificates.Count > 0)
				TLS1SendCertificateVerify();
			TLS1SendChangeCipherSpec();
			TLS1SendClientFinished();
		}

		/// <summary>The client's Certificate (RFC 5246 7.4.6): its chain, or an empty list.</summary>
		protected internal void TLS1SendClientCertificate()
		{
			byte[] List = SBUtils.__Global.EmptyArray();
			for (int i = 0; i < FClientCertificates.Count; i++)
			{
				byte[] Der = SBUtils.__Global.CloneArray(FClientCertificates[i].CertificateBinary, 0, FClientCertificates[i].CertificateSize);
				List = SBUtils.__Global.SBConcatArrays(List, new byte[] { (byte)(Der.Length >> 16), (byte)(Der.Length >> 8), (byte)Der.Length });
				List = SBUtils.__Global.SBConcatArrays(List, Der);
				if (FVersion == SBSSLConstants.__Global.sbTLS13)
					List = SBUtils.__Global.SBConcatArrays(List, new byte[] { 0, 0 });
			}
			byte[] Body = new byte[] { (byte)(List.Length >> 16), (byte)(List.Length >> 8), (byte)List.Length };
			Body = SBUtils.__Global.SBConcatArrays(Body, List);
			if (FVersion == SBSSLConstants.__Global.sbTLS13)
				Body = SBUtils.__Global.SBConcatArrays(TLS1Vector(FTLS13CertReqCtx, 1), Body);
			TLS1EnsureTranscriptRoom(Body.Length + 12);
			TLS1SendOnHandshakeLayer(TSSL3HandshakeType.htCertificate, Body, 0, Body.Length);
		}

		/// <summary>
		/// ClientKeyExchange (RFC 5246 7.4.7): RSA — a 48-byte premaster secret starting with the
		/// highest version offered, encrypted PKCS#1 v1.5 to the server key (16-bit length
		/// prefix); DHE — the client's public value, premaster = the DH secret without leading
		/// zeros (8.1.2); ECDHE — a fresh key on the server's group, premaster = the x coordinate
		/// of the shared point (RFC 8422 5.10). The keys are derived when Finished is sent.
		/// </summary>
		protected internal void TLS1SendClientKeyExchange()
		{
			byte[] Body;
			switch (FTLS1CurrentCipherSuite.KeyExchangeAlgorithm)
			{
				case TSBKeyExchangeAlgorithm.kaRSA:
				{
					FTLS1PreMasterSecret = new byte[48];
					SBRandom.__Global.SBRndGenerate(FTLS1PreMasterSecret, 0, 48);
					FTLS1PreMasterSecret[0] = FClientMaxVersion.Major;
					FTLS1PreMasterSecret[1] = FClientMaxVersion.Minor;
					byte[] Enc = null;
					int Len = 0;
					TElRSAPublicKeyCrypto Rsa = new TElRSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						Rsa.KeyMaterial = FRSAParams;
						Rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						Rsa.Encrypt(FTLS1PreMasterSecret, 0, 48, ref Enc, 0, ref Len);
						SBUtils.__Global.SetLength(ref Enc, Len);
						Rsa.Encrypt(FTLS1PreMasterSecret, 0, 48, ref Enc, 0, ref Len);
						SBUtils.__Global.SetLength(ref Enc, Len);
					}
					finally
					{
						Rsa.Free();
					}
					int ModLen = (FRSAParams.PublicModulus != null) ? SBUtils.__Global.TrimLeadingZeros(FRSAParams.PublicModulus).Length : Len;
					if (Len < ModLen)
						Enc = SBUtils.__Global.SBConcatArrays(new byte[ModLen - Len], Enc);
					Body = TLS1Vector(Enc, 2);
					break;
				}
				case TSBKeyExchangeAlgorithm.kaDHE:
				case TSBKeyExchangeAlgorithm.kaDHanon:
				case TSBKeyExchangeAlgorithm.kaDH:
				{
					byte[] Seed = new byte[48];
					SBRandom.__Global.SBRndGenerate(Seed, 0, 48);
					byte[] Pub = null, Secret = null;
					int PubLen = 0, SecretLen = 0;
					TElDHPublicKeyCrypto Dh = new TElDHPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						Dh.KeyMaterial = FDHParams;
						Dh.CryptoType = TSBDHPublicKeyCryptoType.dhpktRaw;
						Dh.Encrypt(Seed, 0, 48, ref Pub, 0, ref PubLen);
						SBUtils.__Global.SetLength(ref Pub, PubLen);
						Dh.Encrypt(Seed, 0, 48, ref Pub, 0, ref PubLen);
						SBUtils.__Global.SetLength(ref Pub, PubLen);
						Dh.Decrypt(Seed, 0, 48, ref Secret, 0, ref SecretLen);
						SBUtils.__Global.SetLength(ref Secret, SecretLen);
						Dh.Decrypt(Seed, 0, 48, ref Secret, 0, ref SecretLen);
						SBUtils.__Global.SetLength(ref Secret, SecretLen);
					}
					finally
					{
						Dh.Free();
					}
					FTLS1DHPreMasterSecret = SBUtils.__Global.TrimLeadingZeros(Secret);
					Body = TLS1Vector(Pub, 2);
					break;
				}
				case TSBKeyExchangeAlgorithm.kaECDHE_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_RSA:
				case TSBKeyExchangeAlgorithm.kaECDH_anon:
				{
					byte[] Shared;
					TElSSLKeyShareInfo Local;
					try
					{
						ClearKeyShareInfos();
						Local = (TElSSLKeyShareInfo)FKeyShareInfos[TLS13GenerateKeyShare(FECCurve)];
						TElSSLKeyShare Remote = new TElSSLKeyShare();
						Remote.NamedGroup = FECCurve;
						Remote.Share = FECKey;
						Remote.FShare = FECKey;
						Shared = TLS1SharedSecret(Local, Remote);
						Remote.Free();
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						TLS1Fail(TSBAlertDescription.adIllegalParameter);
						return;
					}
					FTLS1ECPreMasterSecret = Shared;
					Body = TLS1Vector(Local.PublicValue, 1);
					break;
				}
				default:
					TLS1Fail(TSBAlertDescription.adHandshakeFailure);
					return;
			}
			TLS1EnsureTranscriptRoom(Body.Length + 12);
			TLS1SendOnHandshakeLayer(TSSL3HandshakeType.htClientKeyExchange, Body, 0, Body.Length);
			// the extended master secret hashes the transcript up to here (RFC 7627 4)
			FHandshakeBufferToSecretIndex = FByteHandshakeBufferIndex;
			FTLS1State = TSSL3State.st3ClientKeyExchangeSent;
		}

		/// <summary>
		/// NewSessionTicket (RFC 5077 3.3): lifetime hint and the ticket, kept for resumption.
		/// </summary>
		protected internal void TLS1ParseNewSessionTicket(byte[] Body)
		{
			if (Body.Length < 6 || ((Body[4] << 8) | Body[5]) != Body.Length - 6)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			FSessionTicket = SBUtils.__Global.CloneArray(Body, 6, Body.Length - 6);
		}

		/// <summary>
		/// The server's TLS 1.0-1.2 Finished (RFC 5246 7.4.9): after its ChangeCipherSpec, verify
		/// data over the transcript before it; then the connection is open (a renegotiation
		/// is done too).
		/// </summary>
		protected internal void TLS1ParseServerFinished(byte[] Body, byte[] Msg)
		{
			if (FTLS1State != TSSL3State.st3ServerChangeCipherSpecReceived)
			{
				TLS1Fail(TSBAlertDescription.adUnexpectedMessage);
				return;
			}
			byte[] Expected = TLS1CalculateFinishedDigest(TSBRole.sServer);
			if (Body.Length != 12 || !SBUtils.__Global.CompareMem(Expected, 0, Body, 0, 12))
			{
				TLS1Fail(TSBAlertDescription.adDecryptError);
				return;
			}
			FLastServerVerify = SBUtils.__Global.CloneArray(Body);
			TLS1EnsureTranscriptRoom(Msg.Length);
			SSL3AddToHash(Msg, 0, Msg.Length);
			FTLS1State = TSSL3State.st3EncryptedDataTransfer;
			FSSL3State = TSSL3State.st3EncryptedDataTransfer;
			FSecureHandshake = true;
			FActive = true;
			bool WasRenegotiating = FRenegotiating;
			FRenegotiating = false;
			if (!FConnectionOpened || !WasRenegotiating)
			{
				FConnectionOpened = true;
				DoOpenConnectionInternal();
			}
		}

		/// <summary>
		/// A TLS 1.3 CertificateVerify (RFC 8446 4.4.3): the signature scheme must be one the
		/// client offered and fit the key; the signed content is 64 spaces, the context string,
		/// a zero byte and the transcript hash up to the Certificate.
		/// </summary>
		protected internal void TLS13ParseCertificateVerify(byte[] Body, byte[] Msg)
		{
			if (Body.Length < 4 || ((Body[2] << 8) | Body[3]) != Body.Length - 4)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			int Scheme = (Body[0] << 8) | Body[1];
			// RSA PKCS#1 v1.5 and SHA-1 schemes are not allowed in TLS 1.3 CertificateVerify
			if (Array.IndexOf(TLS1OfferedSigSchemes(), Scheme) < 0 || (Scheme & 0xFF) == 1 || (Scheme >> 8) == 2)
			{
				TLS1Fail(TSBAlertDescription.adIllegalParameter);
				return;
			}
			byte[] Content = new byte[64];
			for (int i = 0; i < 64; i++)
				Content[i] = 0x20;
			Content = SBUtils.__Global.SBConcatArrays(Content, SBStrUtils.__Global.StrToUTF8("TLS 1.3, server CertificateVerify"));
			Content = SBUtils.__Global.SBConcatArrays(Content, new byte[] { 0 });
			Content = SBUtils.__Global.SBConcatArrays(Content, FTLS13CertVerifyHandshakeHash);
			FServerSigScheme = Scheme;
			if (!TLS1VerifyServerSignature(Scheme, Content, SBUtils.__Global.CloneArray(Body, 4, Body.Length - 4)))
			{
				TLS1Fail(TSBAlertDescription.adDecryptError);
				return;
			}
			FTLS1State = TSSL3State.st3ServerKeyExchangeReceived;
		}

		/// <summary>
		/// The server write key and IV of a TLS 1.3 traffic secret (RFC 8446 7.3) become the read
		/// side; AEAD nonces are set per record, and the sequence number restarts at 0.
		/// </summary>
		protected internal void TLS13InstallServerKeys(int HashAlg, byte[] ServerSecret)
		{
			FTLS1ServerWriteKey = HKDFExpandLabel(HashAlg, ServerSecret, SBStrUtils.__Global.StrToUTF8("key"), SBUtils.__Global.EmptyArray(), FTLS1CurrentCipherSuite.KeySize);
			FTLS1ServerWriteIV = HKDFExpandLabel(HashAlg, ServerSecret, SBStrUtils.__Global.StrToUTF8("iv"), SBUtils.__Global.EmptyArray(), FTLS1CurrentCipherSuite.IVSize);
			TLS1InstallInputCipher(FTLS1ServerWriteKey, null);
			FTLS1ServerSeqNum = 0;
		}

		/// <summary>
		/// The client's TLS 1.3 CertificateVerify (RFC 8446 4.4.3): a scheme the CertificateRequest
		/// lists that fits the certificate's key (RSA-PSS for RSA, for EC the ECDSA scheme of
		/// the key's curve), signed over 64 spaces, the client context string, a zero byte and the
		/// transcript hash up to the client's Certificate. False when no scheme fits or signing
		/// fails.
		/// </summary>
		protected internal bool TLS13SendClientCertificateVerify()
		{
			TElX509Certificate Cert = FClientCertificates[0];
			TElPublicKeyMaterial Key = Cert.KeyMaterial;
			int Scheme = -1;
			int EcScheme = 0;
			if (Key is TElECKeyMaterial)
			{
				int TlsCurve = SBSSLCommon.__Global.GetTlsCurveByCurve(((TElECKeyMaterial)Key).Curve);
				EcScheme = TlsCurve == 23 ? 0x0403 : TlsCurve == 24 ? 0x0503 : TlsCurve == 25 ? 0x0603 : -1;
			}
			int[] Allowed = (FTLS13RequestSigSchemes != null && FTLS13RequestSigSchemes.Length > 0) ? FTLS13RequestSigSchemes : TLS1OfferedSigSchemes();
			foreach (int Sc in Allowed)
			{
				if ((Key is TElRSAKeyMaterial && Sc >= 0x0804 && Sc <= 0x0806) || (Key is TElECKeyMaterial && Sc == EcScheme))
				{
					Scheme = Sc;
					break;
				}
			}
			if (Scheme < 0 || !Cert.PrivateKeyExists)
				return false;
			int HashAlg = ((Scheme >> 8) == 4 || Scheme == 0x0804) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256
				: ((Scheme >> 8) == 5 || Scheme == 0x0805) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA384 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
			byte[] Content = new byte[64];
			for (int i = 0; i < 64; i++)
				Content[i] = 0x20;
			Content = SBUtils.__Global.SBConcatArrays(Content, SBStrUtils.__Global.StrToUTF8("TLS 1.3, client CertificateVerify"));
			Content = SBUtils.__Global.SBConcatArrays(Content, new byte[] { 0 });
			Content = SBUtils.__Global.SBConcatArrays(Content, SBHashFunction.TElHashFunction.Hash(TLS13HashAlgorithm(), FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex));
			TElPublicKeyCrypto Crypto;
			if (Key is TElRSAKeyMaterial)
			{
				TElRSAPublicKeyCrypto Rsa = new TElRSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
				Rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
				Rsa.SaltSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
				Crypto = Rsa;
			}
			else
				Crypto = new TElECDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
			byte[] Sig = null;
			int SigLen = 0;
			try
			{
				Crypto.KeyMaterial = Key;
				Crypto.HashAlgorithm = HashAlg;
				Crypto.InputIsHash = false;
				Crypto.SignDetached(Content, 0, Content.Length, ref Sig, 0, ref SigLen);
				SBUtils.__Global.SetLength(ref Sig, SigLen);
				Crypto.SignDetached(Content, 0, Content.Length, ref Sig, 0, ref SigLen);
				SBUtils.__Global.SetLength(ref Sig, SigLen);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return false;
			}
			finally
			{
				Crypto.Free();
			}
			byte[] Body = SBUtils.__Global.SBConcatArrays(new byte[] { (byte)(Scheme >> 8), (byte)Scheme }, TLS1Vector(Sig, 2));
			TLS1EnsureTranscriptRoom(Body.Length + 12);
			TLS1SendOnHandshakeLayer(TSSL3HandshakeType.htCertificateVerify, Body, 0, Body.Length);
			return true;
		}

		/// <summary>finished_key = HKDF-Expand-Label(BaseKey, "finished", "", Hash.length); verify data = HMAC(finished_key, transcript hash).</summary>
		protected internal byte[] TLS13FinishedData(byte[] BaseKey, byte[] TranscriptHash)
		{
			int H = TLS13HashAlgorithm();
			byte[] FinishedKey = HKDFExpandLabel(H, BaseKey, SBStrUtils.__Global.StrToUTF8("finished"), SBUtils.__Global.EmptyArray(), TLS13HashLen());
			return HKDFExtract(H, FinishedKey, TranscriptHash);
		}

		/// <summary>
		/// The server's TLS 1.3 Finished (RFC 8446 4.4.4): checked against the server handshake
		/// secret; then the master secret and the application traffic secrets over the
		/// transcript up to it, the client's flight under the client handshake keys (Certificate
		/// and CertificateVerify when asked — the chain the certificate events give, empty when
		/// none —, Finished), and both directions move to the application keys.
		/// </summary>
		protected internal void TLS13ParseServerFinished(byte[] Body, byte[] Msg)
		{
			bool Authenticated = FTLS1State == TSSL3State.st3ServerKeyExchangeReceived;
			if (!Authenticated)
			{
				TLS1Fail(TSBAlertDescription.adUnexpectedMessage);
				return;
			}
			int H = TLS13HashAlgorithm();
			byte[] Th = SBHashFunction.TElHashFunction.Hash(H, FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
			byte[] Expected = TLS13FinishedData(FTLS13ServerHandshakeSecret, Th);
			if (Body.Length != Expected.Length || !SBUtils.__Global.CompareMem(Expected, 0, Body, 0, Body.Length))
			{
				TLS1Fail(TSBAlertDescription.adDecryptError);
				return;
			}
			FLastServerVerify = SBUtils.__Global.CloneArray(Body);
			TLS1EnsureTranscriptRoom(Msg.Length);
			SSL3AddToHash(Msg, 0, Msg.Length);
			byte[] Msgs = TLS1Transcript();
			byte[] MS = TLS13DerivePrincipalSecret(TSBTLS13SecrecyLevel.slMaster, H, null, FTLS13DHESecret);
			FTLS13ClientTrafficSecret = TLS13DeriveSecret(H, MS, SBStrUtils.__Global.StrToUTF8("c ap traffic"), Msgs);
			FTLS13ServerTrafficSecret = TLS13DeriveSecret(H, MS, SBStrUtils.__Global.StrToUTF8("s ap traffic"), Msgs);
			FTLS13ExporterMasterSecret = TLS13DeriveSecret(H, MS, SBStrUtils.__Global.StrToUTF8("exp master"), Msgs);
			// client flight under the client handshake keys
			TLS13DeriveApplyClientEncryptionKeys(H, FTLS13ClientHandshakeSecret);
			if (FCertificateRequestReceived)
			{
				RequestCertificateChain();
				TLS1SendClientCertificate();
				if (FClientCertificates.Count > 0 && !TLS13SendClientCertificateVerify())
				{
					TLS1Fail(TSBAlertDescription.adHandshakeFailure);
					return;
				}
			}
			byte[] ClientTh = SBHashFunction.TElHashFunction.Hash(H, FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
			byte[] Verify = TLS13FinishedData(FTLS13ClientHandshakeSecret, ClientTh);
			FLastClientVerify = Verify;
			TLS1SendOnHandshakeLayer(TSSL3HandshakeType.htFinished, Verify, 0, Verify.Length);
			FTLS13ResMasterSecret = TLS13DeriveSecret(H, MS, SBStrUtils.__Global.StrToUTF8("res master"), TLS1Transcript());
			TLS13InstallServerKeys(H, FTLS13ServerTrafficSecret);
			TLS13DeriveApplyClientEncryptionKeys(H, FTLS13ClientTrafficSecret);
			FTLS1State = TSSL3State.st3EncryptedDataTransfer;
			FSSL3State = TSSL3State.st3EncryptedDataTransfer;
			FSecureHandshake = true;
			FActive = true;
			FConnectionOpened = true;
			DoOpenConnectionInternal();
		}

		/// <summary>
		/// A TLS 1.3 NewSessionTicket (RFC 8446 4.6.1): lifetime, age add, nonce, ticket and
		/// extensions; the ticket is kept (its PSK = HKDF-Expand-Label(resumption secret,
		/// "resumption", nonce) is derivable from the kept resumption master secret).
		/// </summary>
		protected internal void TLS13ParseNewSessionTicket(byte[] Body)
		{
			if (Body.Length < 9)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			int NonceLen = Body[8];
			int i = 9 + NonceLen;
			if (i + 2 > Body.Length) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			int TicketLen = (Body[i] << 8) | Body[i + 1];
			i += 2;
			if (TicketLen == 0 || i + TicketLen + 2 > Body.Length) { TLS1Fail(TSBAlertDescription.adDecodeError); return; }
			FSessionTicket = SBUtils.__Global.CloneArray(Body, i, TicketLen);
		}

		/// <summary>
		/// A KeyUpdate (RFC 8446 4.6.3): the server's keys move on; when it asks, the client
		/// answers with its own KeyUpdate and moves its keys on as well.
		/// </summary>
		protected internal void TLS13ParseKeyUpdate(byte[] Body)
		{
			if (Body.Length != 1 || Body[0] > 1)
			{
				TLS1Fail(TSBAlertDescription.adDecodeError);
				return;
			}
			int H = TLS13HashAlgorithm();
			FTLS13ServerTrafficSecret = HKDFExpandLabel(H, FTLS13ServerTrafficSecret, SBStrUtils.__Global.StrToUTF8("traffic upd"), SBUtils.__Global.EmptyArray(), TLS13HashLen());
			TLS13InstallServerKeys(H, FTLS13ServerTrafficSecret);
			if (Body[0] == 1)
			{
				TLS13SendKeyUpdateRequest(false);
				TLS13UpdateOutboundKeys();
			}
		}

		/// <summary>
		/// Ends the compression state of the connection. Only the null compression method is
		/// offered, so no compressor was ever started; the state flags are cleared.
		/// </summary>
		protected internal void FinalizeZlib()
		{
			FZlibInputInitialized = false;
			FZlibOutputInitialized = false;
		}
	}
}
