using System;
using SBUtils;
using SBSSLCommon;
using SBSSLConstants;
using SBX509;
using SBPublicKeyCrypto;

namespace SBSSLServer
{
	/// <summary>
	/// The server side of the handshake the halves do not hold: the ClientHello (version, cipher
	/// suite, group and certificate choice), the TLS 1.2 full handshake (ServerHello, Certificate,
	/// ServerKeyExchange, ServerHelloDone; ClientKeyExchange with RSA or ECDHE; Finished) and the
	/// TLS 1.3 handshake with an (EC)DHE key share (RFC 8446 2, 4.1-4.4, 7.1), and the TLS 1.3
	/// CertificateVerify scheme choice and signature.
	/// </summary>
	public partial class TElSSLServer
	{
		/// <summary>The client's application traffic secret, installed when its Finished arrives.</summary>
		private byte[] FTLS13PendingClientAppSecret;
		/// <summary>The client's handshake traffic secret (its Finished key).</summary>
		private byte[] FTLS13ClientHandshakeSecret;
		/// <summary>TLS named group of the (EC)DHE exchange.</summary>
		private int FKeyExchangeGroup;
		/// <summary>The server's ephemeral share of a TLS 1.2 ECDHE exchange.</summary>
		private TElSSLKeyShareInfo FTLS1ECDHEShare;
		private bool FPeerSentRenegotiationInfo;

		private static int ReadUInt16(byte[] B, int Pos)
		{
			return (B[Pos] << 8) | B[Pos + 1];
		}

		/// <summary>A complete handshake message (Msg holds the header of HdrLen bytes, then the body).</summary>
		protected internal void TLS1ProcessHandshakeMessage(int HandshakeType, byte[] Msg, int HdrLen)
		{
			byte[] Body = SBUtils.__Global.CloneArray(Msg, HdrLen, Msg.Length - HdrLen);
			try
			{
				switch (HandshakeType)
				{
					case 1:
						if (FServerState == TSBServerState.ssApplicationDataTransfer)
						{
							// renegotiation is not offered: RFC 5746 4.5 / RFC 5246 7.2.2
							if (FVersion != SBSSLConstants.__Global.sbTLS13)
								TLS1SendServerAlert(1, 100);
							return;
						}
						if (FServerState != TSBServerState.ssBeforeNegotiation)
							break;
						AddToHandshakeBuffer(Msg, 0, Msg.Length);
						TLS1ParseClientHello(Body);
						return;
					case 16:
						if (FVersion == SBSSLConstants.__Global.sbTLS13 || FServerState != TSBServerState.ssServerHelloDoneSent)
							break;
						if (FCertReqSent && FCertReqResult == TSBSSLCertReqResult.crrCertNotReceived)
							break;
						AddToHandshakeBuffer(Msg, 0, Msg.Length);
						FHandshakeBufferToSecret = SBUtils.__Global.CloneArray(FHandshakeBuffer);
						TLS1ParseClientKeyExchange(Body);
						return;
					case 20:
						if (FVersion == SBSSLConstants.__Global.sbTLS13)
						{
							if (FServerState != TSBServerState.ssServerHelloDoneSent)
								break;
							TLS13ParseClientFinished(Msg, Body);
						}
						else
						{
							if (FServerState != TSBServerState.ssClientChangeCipherSpecReceived)
								break;
							TLS1ParseClientFinished(Msg, Body);
						}
						return;
					case 11:
						if (FVersion != SBSSLConstants.__Global.sbTLS13 && FServerState == TSBServerState.ssServerHelloDoneSent && FCertReqSent
							&& FCertReqResult == TSBSSLCertReqResult.crrCertNotReceived)
						{
							AddToHandshakeBuffer(Msg, 0, Msg.Length);
							TLS1ParseClientCertificate(Body);
							return;
						}
						if (FVersion != SBSSLConstants.__Global.sbTLS13 || FServerState != TSBServerState.ssServerHelloDoneSent || !FCertReqSent
							|| FCertReqResult != TSBSSLCertReqResult.crrCertNotReceived)
							break;
						AddToHandshakeBuffer(Msg, 0, Msg.Length);
						TLS13ParseClientCertificate(Body);
						return;
					case 15:
						if (FCertReqResult != TSBSSLCertReqResult.crrCertReceived)
							break;
						if (FVersion == SBSSLConstants.__Global.sbTLS13)
							TLS13ParseClientCertificateVerify(Msg, Body);
						else if (FVersion == SBSSLConstants.__Global.sbTLS12 && FServerState == TSBServerState.ssClientKeyExchangeReceived)
							TLS1ParseClientCertificateVerify(Msg, Body);
						else
							break;
						return;
					case 24:
						if (FVersion != SBSSLConstants.__Global.sbTLS13 || FServerState != TSBServerState.ssApplicationDataTransfer || Body.Length != 1)
							break;
						// KeyUpdate (RFC 8446 4.6.3): new client keys; answer an update_requested
						TLS13UpdateInboundKeys();
						if (Body[0] == 1)
						{
							TLS13SendKeyUpdateRequest(false);
							TLS13UpdateOutboundKeys();
						}
						return;
				}
				FatalAlert(TSBAlertDescription.adUnexpectedMessage);
			}
			catch (IndexOutOfRangeException)
			{
				FatalAlert(TSBAlertDescription.adDecodeError);
			}
			catch (ArgumentException)
			{
				FatalAlert(TSBAlertDescription.adDecodeError);
			}
		}

		/// <summary>What a ClientHello offers, read off its body (RFC 5246 7.4.1.2, RFC 8446 4.1.2).</summary>
		protected internal class TClientHelloInfo
		{
			public int LegacyVersion;
			public byte[] Random;
			public byte[] SessionID;
			public int[] CipherSuites;
			public bool NullCompression;
			public int SupportedVersions; // sbTLS* bits of supported_versions, 0 when absent
			public int[] Groups = new int[0];
			public int[] KeyShareGroups = new int[0];
			public byte[][] KeyShares = new byte[0][];
			public int[] SignatureSchemes = new int[0];
			public string ServerName;
			public bool ExtendedMasterSecret;
			public bool RenegotiationInfo;
		}

		/// <summary>Parses a ClientHello body; throws IndexOutOfRangeException when it is cut short.</summary>
		protected internal static TClientHelloInfo ParseClientHello(byte[] B)
		{
			TClientHelloInfo H = new TClientHelloInfo();
			H.LegacyVersion = ReadUInt16(B, 0);
			H.Random = SBUtils.__Global.CloneArray(B, 2, 32);
			if (B.Length < 34)
				throw new IndexOutOfRangeException();
			int Pos = 34;
			int L = B[Pos++];
			if (L > 32)
				throw new ArgumentException("session id");
			H.SessionID = SBUtils.__Global.CloneArray(B, Pos, L);
			Pos += L;
			L = ReadUInt16(B, Pos); Pos += 2;
			if ((L & 1) != 0 || Pos + L > B.Length)
				throw new ArgumentException("cipher suites");
			H.CipherSuites = new int[L / 2];
			for (int i = 0; i < L / 2; i++)
				H.CipherSuites[i] = ReadUInt16(B, Pos + 2 * i);
			Pos += L;
			L = B[Pos++];
			for (int i = 0; i < L; i++)
				H.NullCompression |= B[Pos + i] == 0;
			Pos += L;
			if (Pos >= B.Length)
				return H;
			int ExtEnd = Pos + 2 + ReadUInt16(B, Pos);
			if (ExtEnd > B.Length)
				throw new ArgumentException("extensions");
			Pos += 2;
			while (Pos + 4 <= ExtEnd)
			{
				int Type = ReadUInt16(B, Pos);
				int Len = ReadUInt16(B, Pos + 2);
				int D = Pos + 4;
				if (D + Len > ExtEnd)
					throw new ArgumentException("extension");
				switch (Type)
				{
					case 0: // server_name: list of (type, host_name)
						if (Len >= 5 && B[D + 2] == 0)
							H.ServerName = System.Text.Encoding.ASCII.GetString(B, D + 5, ReadUInt16(B, D + 3));
						break;
					case 10: // supported_groups
						H.Groups = ReadUInt16List(B, D + 2, ReadUInt16(B, D));
						break;
					case 13: // signature_algorithms
						H.SignatureSchemes = ReadUInt16List(B, D + 2, ReadUInt16(B, D));
						break;
					case 23:
						H.ExtendedMasterSecret = true;
						break;
					case 43: // supported_versions
						for (int i = 0; i + 1 < B[D]; i += 2)
						{
							int V = ReadUInt16(B, D + 1 + i);
							H.SupportedVersions |= (V == 0x0304) ? SBSSLConstants.__Global.sbTLS13 : (V == 0x0303) ? SBSSLConstants.__Global.sbTLS12
								: (V == 0x0302) ? SBSSLConstants.__Global.sbTLS11 : (V == 0x0301) ? SBSSLConstants.__Global.sbTLS1 : 0;
						}
						break;
					case 51: // key_share: list of (group, key_exchange)
					{
						int P = D + 2, End = D + 2 + ReadUInt16(B, D);
						System.Collections.Generic.List<int> G = new System.Collections.Generic.List<int>();
						System.Collections.Generic.List<byte[]> K = new System.Collections.Generic.List<byte[]>();
						while (P + 4 <= End)
						{
							int KL = ReadUInt16(B, P + 2);
							G.Add(ReadUInt16(B, P));
							K.Add(SBUtils.__Global.CloneArray(B, P + 4, KL));
							P += 4 + KL;
						}
						H.KeyShareGroups = G.ToArray();
						H.KeyShares = K.ToArray();
						break;
					}
					case 0xFF01:
						H.RenegotiationInfo = true;
						break;
				}
				Pos = D + Len;
			}
			foreach (int S in H.CipherSuites)
				if (S == 0x00FF) // TLS_EMPTY_RENEGOTIATION_INFO_SCSV (RFC 5746 3.3)
					H.RenegotiationInfo = true;
			return H;
		}

		private static int[] ReadUInt16List(byte[] B, int Pos, int Len)
		{
			int[] R = new int[Len / 2];
			for (int i = 0; i < R.Length; i++)
				R[i] = ReadUInt16(B, Pos + 2 * i);
			return R;
		}

		/// <summary>Position in the TLS suite table of a wire code, -1 if the engine has none.</summary>
		protected internal static int TLS1FindSuite(int Code)
		{
			for (int i = 0; i < __Global.TLS1Suites.Length; i++)
				if (((__Global.TLS1SuitesFirsts[i] << 8) | __Global.TLS1SuitesSeconds[i]) == Code)
					return i;
			return -1;
		}

		private bool SuiteEnabled(int Num)
		{
			int Code = __Global.TLS1Suites[Num];
			return Code >= 0 && Code < FCipherSuites.Size && FCipherSuites[Code];
		}

		private static bool IsTLS13Suite(int Num)
		{
			return __Global.TLS1SuitesFirsts[Num] == 0x13;
		}

		private TElServerNameSSLExtension PeerServerName()
		{
			return (FIgnoreServerNameExtension || FPeerExtensions.ServerName.Count == 0) ? null : FPeerExtensions.ServerName;
		}

		/// <summary>Carries what the ClientHello says into the peer extensions the halves read.</summary>
		private void SavePeerExtensions(TClientHelloInfo H)
		{
			if (H.ServerName != null)
			{
				int i = FPeerExtensions.ServerName.Add();
				FPeerExtensions.ServerName[i].Name = H.ServerName;
				FPeerExtensions.ServerName.Enabled = true;
			}
			TElSignatureAlgorithmsSSLExtension SA = FPeerExtensions.SignatureAlgorithms;
			SA.Count = H.SignatureSchemes.Length;
			for (int i = 0; i < H.SignatureSchemes.Length; i++)
			{
				SA[i] = H.SignatureSchemes[i] >> 8;
				SA.set_SignatureAlgorithms(i, H.SignatureSchemes[i] & 0xFF);
				SA.set_TLS13Algorithms(i, H.SignatureSchemes[i]);
			}
			SA.Enabled = H.SignatureSchemes.Length > 0;
			for (int i = 0; i < H.Groups.Length; i++)
				FPeerExtensions.ECCurves.SetCurves(H.Groups[i], true);
			FPeerExtensions.ECCurves.Enabled = H.Groups.Length > 0;
			FPeerExtensions.ExtendedMasterSecret.Enabled = H.ExtendedMasterSecret;
			FPeerSentRenegotiationInfo = H.RenegotiationInfo;
		}

		protected internal void TLS1ParseClientHello(byte[] Body)
		{
			TClientHelloInfo H = ParseClientHello(Body);
			FClientHelloReceived = true;
			FServerState = TSBServerState.ssClientHelloReceived;
			SavePeerExtensions(H);
			if ((FVersions & SBSSLConstants.__Global.sbTLS13) != 0 && (H.SupportedVersions & SBSSLConstants.__Global.sbTLS13) != 0 && !FUseDTLS)
			{
				TLS13ProcessClientHello(H);
				return;
			}
			// TLS 1.0-1.2: the highest version both sides have, not above the client's
			int Offered = (H.SupportedVersions != 0) ? H.SupportedVersions
				: (H.LegacyVersion >= 0x0303 ? 16 | 8 | 4 : H.LegacyVersion == 0x0302 ? 8 | 4 : H.LegacyVersion == 0x0301 ? 4 : 0);
			int Common = Offered & FVersions & (16 | 8 | 4);
			if (Common == 0 || !H.NullCompression)
			{
				FatalAlert(Common == 0 ? TSBAlertDescription.adProtocolVersion : TSBAlertDescription.adIllegalParameter);
				return;
			}
			FVersion = (short)((Common & 16) != 0 ? 16 : (Common & 8) != 0 ? 8 : 4);
			FSSLVersion.Major = 3;
			FSSLVersion.Minor = (byte)(FVersion == 16 ? 3 : FVersion == 8 ? 2 : 1);
			if (FOnlyWithExtendedMasterSecret && !H.ExtendedMasterSecret)
			{
				FatalAlert(TSBAlertDescription.adHandshakeFailure);
				return;
			}
			int Num = -1;
			TElServerNameSSLExtension NameExt = PeerServerName();
			foreach (int Code in H.CipherSuites)
			{
				int N = TLS1FindSuite(Code);
				if (N < 0 || IsTLS13Suite(N) || !SuiteEnabled(N))
					continue;
				TSSLCipherSuite S = TLS1GetCipherSuite(N);
				// AEAD and SHA-256/384 suites are TLS 1.2 only (RFC 5246 A.5, RFC 5288/5289)
				if (FVersion != 16 && (S.AEADCipher || S.DigestAlgorithm == TSBDigestAlgorithm.daSHA256 || S.DigestAlgorithm == TSBDigestAlgorithm.daSHA384))
					continue;
				if (S.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaRSA && S.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaECDHE_RSA
					&& S.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaECDHE_ECDSA)
					continue;
				if (S.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaRSA && (FKeyExchangeGroup = SelectECGroup(H)) == 0)
					continue;
				FCertificateIndex = -1;
				if (!CheckForCertificatePresense(S.KeyExchangeAlgorithm, S.SignatureAlgorithm, NameExt) || FCertificateIndex < 0)
					continue;
				Num = N;
				break;
			}
			if (Num < 0)
			{
				FatalAlert(TSBAlertDescription.adHandshakeFailure);
				return;
			}
			FTLS1SecureParams.CipherSuite = TLS1GetCipherSuite(Num);
			SBUtils.__Global.SBMove(H.Random, 0, FTLS1SecureParams.ClientRandom, 0, 32);
			SBRandom.__Global.SBRndGenerate(FTLS1SecureParams.ServerRandom, 0, 32);
			FTLS1SecureParams.SessionID = new byte[32];
			SBRandom.__Global.SBRndGenerate(FTLS1SecureParams.SessionID, 0, 32);
			FExtensions.ExtendedMasterSecret.Enabled = H.ExtendedMasterSecret;
			DoExtensionsReceived(TSBSSLExtensionDisposition.tedClientHello);

			TLS1SendServerHello(H);
			TLS1SendServerCertificate();
			if (FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaRSA)
			{
				// an ephemeral key on the group (ServerKeyExchange sends its public point); the
				// shared secret is taken with the engine's ECDH of key shares
				FECParams.Curve = SBSSLCommon.__Global.GetCurveByTlsCurve(FKeyExchangeGroup);
				FECParams.Generate();
				byte[] Priv = null;
				int PrivLen = 0;
				FECParams.SaveSecret(ref Priv, 0, ref PrivLen);
				Priv = new byte[PrivLen];
				FECParams.SaveSecret(ref Priv, 0, ref PrivLen);
				FTLS1ECDHEShare = new TElSSLKeyShareInfo();
				FTLS1ECDHEShare.KexAlgorithm = FKeyExchangeGroup;
				FTLS1ECDHEShare.PrivateValue = SBUtils.__Global.CloneArray(Priv, 0, PrivLen);
				FECCurveType = 3;
				TLS1SendServerKeyExchange();
				if (FError)
					return;
			}
			if (FClientAuthentication && FVersion == SBSSLConstants.__Global.sbTLS12)
				TLS1SendCertificateRequest();
			TLS1SendServerHelloDone();
			FServerState = TSBServerState.ssServerHelloDoneSent;
		}

		/// <summary>The first NIST curve of the client's supported_groups the engine has (secp256r1/384r1/521r1).</summary>
		private static int SelectECGroup(TClientHelloInfo H)
		{
			int[] Groups = (H.Groups.Length > 0) ? H.Groups : new int[] { 23 };
			foreach (int G in Groups)
				if (G == 23 || G == 24 || G == 25)
					return G;
			return 0;
		}

		/// <summary>ServerHello of TLS 1.0-1.2 with renegotiation_info, extended_master_secret and ec_point_formats as the client asked.</summary>
		protected internal void TLS1SendServerHello(TClientHelloInfo H)
		{
			byte[] Ext = SBUtils.__Global.EmptyArray();
			if (H.RenegotiationInfo)
				Ext = SBUtils.__Global.SBConcatArrays(Ext, new byte[] { 0xFF, 0x01, 0, 1, 0 });
			if (H.ExtendedMasterSecret)
				Ext = SBUtils.__Global.SBConcatArrays(Ext, new byte[] { 0, 23, 0, 0 });
			if (FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaRSA)
				Ext = SBUtils.__Global.SBConcatArrays(Ext, new byte[] { 0, 11, 0, 2, 1, 0 });
			int Sid = FTLS1SecureParams.SessionID.Length;
			byte[] Msg = new byte[38 + Sid + 2 + Ext.Length];
			Msg[0] = FSSLVersion.Major;
			Msg[1] = FSSLVersion.Minor;
			SBUtils.__Global.SBMove(FTLS1SecureParams.ServerRandom, 0, Msg, 2, 32);
			Msg[34] = (byte)Sid;
			SBUtils.__Global.SBMove(FTLS1SecureParams.SessionID, 0, Msg, 35, Sid);
			Msg[35 + Sid] = FTLS1SecureParams.CipherSuite.first;
			Msg[36 + Sid] = FTLS1SecureParams.CipherSuite.second;
			Msg[37 + Sid] = 0;
			Msg[38 + Sid] = (byte)(Ext.Length >> 8);
			Msg[39 + Sid] = (byte)Ext.Length;
			SBUtils.__Global.SBMove(Ext, 0, Msg, 40 + Sid, Ext.Length);
			TLS1SendOnHandshakeLayer(2, Msg, 0, Msg.Length);
			FServerState = TSBServerState.ssServerHelloSent;
		}

		/// <summary>Certificate of TLS 1.0-1.2 (RFC 5246 7.4.2): the chosen certificate, or its chain with ForceCertificateChain.</summary>
		protected internal void TLS1SendServerCertificate()
		{
			if (!FForceCertificateChain)
				SaveCertificate(FCertStorage[FCertificateIndex]);
			else
			{
				SBLists.ArrayList List = new SBLists.ArrayList();
				GetCertificateChain(List);
				SaveCertificateChain(List);
			}
			byte[] Msg = new byte[3];
			for (int i = 0; i < FLastChain.Count; i++)
			{
				byte[] Der = FLastChain[i].CertificateBinary;
				int L = FLastChain[i].CertificateSize;
				Msg = SBUtils.__Global.SBConcatArrays(Msg, new byte[] { (byte)(L >> 16), (byte)(L >> 8), (byte)L });
				Msg = SBUtils.__Global.SBConcatArrays(Msg, SBUtils.__Global.CloneArray(Der, 0, L));
			}
			int Total = Msg.Length - 3;
			Msg[0] = (byte)(Total >> 16);
			Msg[1] = (byte)(Total >> 8);
			Msg[2] = (byte)Total;
			TLS1SendOnHandshakeLayer(11, Msg, 0, Msg.Length);
			FServerState = TSBServerState.ssServerCertificateSent;
		}

		/// <summary>
		/// ClientKeyExchange (RFC 5246 7.4.7): the RSA-encrypted premaster secret (a wrong one is
		/// replaced by random bytes, 7.4.7.1) or the client's ECDH point; then master secret and keys.
		/// </summary>
		protected internal void TLS1ParseClientKeyExchange(byte[] Body)
		{
			byte[] PreMaster;
			if (FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaRSA)
			{
				int Start = (FVersion == SBSSLConstants.__Global.sbTLS1 && Body.Length > 0 && ReadUInt16(Body, 0) != Body.Length - 2) ? 0 : 2;
				byte[] Out = new byte[Math.Max(Body.Length, 48)];
				int OutLen = Out.Length;
				bool Ok = DecryptRSA(FLastChain[0], Body, Start, Body.Length - Start, ref Out, 0, ref OutLen);
				byte[] Fallback = new byte[48];
				SBRandom.__Global.SBRndGenerate(Fallback, 2, 46);
				Fallback[0] = (byte)(FClientMaxVersionWord() >> 8);
				Fallback[1] = (byte)FClientMaxVersionWord();
				// a wrong length or version gives the random premaster: the Finished then fails
				PreMaster = (Ok && OutLen == 48 && Out[0] == Fallback[0] && Out[1] == Fallback[1]) ? SBUtils.__Global.CloneArray(Out, 0, 48) : Fallback;
			}
			else
			{
				int L = Body[0];
				TElSSLKeyShare Remote = new TElSSLKeyShare();
				Remote.NamedGroup = FKeyExchangeGroup;
				Remote.Share = SBUtils.__Global.CloneArray(Body, 1, L);
				PreMaster = TLS13CalculateSharedECDHESecret(FTLS1ECDHEShare, Remote);
				object o = Remote; SBUtils.__Global.FreeAndNil(ref o);
				if (PreMaster == null || PreMaster.Length == 0)
				{
					FatalAlert(TSBAlertDescription.adIllegalParameter);
					return;
				}
			}
			FServerState = TSBServerState.ssClientKeyExchangeReceived;
			TLS1CalculateMasterSecret(PreMaster);
			SBUtils.__Global.ReleaseArray(ref PreMaster);
			TLS1CalculateKeys();
		}

		/// <summary>The version the ClientHello offered (the premaster secret's first two bytes, RFC 5246 7.4.7.1).</summary>
		private int FClientMaxVersionWord()
		{
			int Offered = ReadUInt16(FHandshakeBuffer, 4);
			return Offered;
		}

		/// <summary>The client's Finished: verify_data checked, then our ChangeCipherSpec and Finished.</summary>
		protected internal void TLS1ParseClientFinished(byte[] Msg, byte[] Body)
		{
			if (FCertReqResult == TSBSSLCertReqResult.crrCertReceived)
			{
				// a client certificate without its CertificateVerify (RFC 5246 7.4.8)
				FatalAlert(TSBAlertDescription.adHandshakeFailure);
				return;
			}
			byte[] Expected = TLS1CalculateFinishedDigest(TSBEndPoint.epClient);
			if (Body.Length != 12 || !SBUtils.__Global.CompareContent(Expected, Body))
			{
				FatalAlert(TSBAlertDescription.adDecryptError);
				return;
			}
			FLastClientVerify = SBUtils.__Global.CloneArray(Body);
			AddToHandshakeBuffer(Msg, 0, Msg.Length);
			FServerState = TSBServerState.ssClientFinishedReceived;
			TLS1SendServerChangeCipherSpec();
			TLS1SendServerFinished();
		}

		// ---- TLS 1.3 ------------------------------------------------------------------------

		private int TLS13HashAlgorithm()
		{
			return SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
		}

		/// <summary>
		/// TLS 1.3 ClientHello: suite, key share group and certificate; ServerHello, handshake keys,
		/// EncryptedExtensions, (CertificateRequest,) Certificate, CertificateVerify, Finished, then
		/// the server's application keys (RFC 8446 2, 7.1).
		/// </summary>
		protected internal void TLS13ProcessClientHello(TClientHelloInfo H)
		{
			FVersion = SBSSLConstants.__Global.sbTLS13;
			FSSLVersion.Major = 3;
			FSSLVersion.Minor = 3;
			int Num = -1;
			foreach (int Code in H.CipherSuites)
			{
				int N = TLS1FindSuite(Code);
				if (N >= 0 && IsTLS13Suite(N) && SuiteEnabled(N))
				{
					Num = N;
					break;
				}
			}
			int Share = -1;
			for (int i = 0; i < H.KeyShareGroups.Length && Share < 0; i++)
			{
				int G = H.KeyShareGroups[i];
				if ((G == 29 || G == 23 || G == 24 || G == 25) && SBSSLCommon.__Global.SSLEnvironment().KeyShareProvider.IsGroupEnabled(G))
					Share = i;
			}
			int Scheme = -1;
			FCertificateIndex = -1;
			foreach (int S in H.SignatureSchemes)
			{
				if (CheckForCertificatePresence13(PeerServerName(), S) && FCertificateIndex >= 0)
				{
					Scheme = S;
					break;
				}
			}
			if (Num < 0 || Share < 0 || Scheme < 0)
			{
				// no common suite, no usable key share (a HelloRetryRequest is not sent) or no certificate
				FatalAlert(TSBAlertDescription.adHandshakeFailure);
				return;
			}
			FTLS1SecureParams.CipherSuite = TLS1GetCipherSuite(Num);
			SBUtils.__Global.SBMove(H.Random, 0, FTLS1SecureParams.ClientRandom, 0, 32);
			FTLS1SecureParams.SessionID = SBUtils.__Global.CloneArray(H.SessionID);
			FKeyExchangeGroup = H.KeyShareGroups[Share];
			FTLS13ClientKeyShare.NamedGroup = FKeyExchangeGroup;
			FTLS13ClientKeyShare.Share = H.KeyShares[Share];
			TElSSLKeyShareInfo Local = SBSSLCommon.__Global.SSLEnvironment().KeyShareProvider.GetNextKeyShare(FKeyExchangeGroup);
			FTLS13ServerKeyShare.Assign(Local);
			FTLS13DHESecret = TLS13CalculateSharedECDHESecret(FTLS13ServerKeyShare, FTLS13ClientKeyShare);
			if (FTLS13DHESecret == null || FTLS13DHESecret.Length == 0)
			{
				FatalAlert(TSBAlertDescription.adIllegalParameter);
				return;
			}
			FExtensions.SupportedVersions.Enabled = true;
			FExtensions.KeyShare.Share.NamedGroup = FKeyExchangeGroup;
			FExtensions.KeyShare.Share.Share = FTLS13ServerKeyShare.PublicValue;
			FExtensions.KeyShare.Enabled = true;
			FExtensions.PreSharedKey.Enabled = false;
			DoExtensionsReceived(TSBSSLExtensionDisposition.tedClientHello);

			TLS13SendServerHello();
			int Hash = TLS13HashAlgorithm();
			byte[] HS = TLS13DerivePrincipalSecret(TSBTLS13SecrecyLevel.slHandshake, Hash, FTLS13PSKSecret, FTLS13DHESecret);
			FTLS13ClientHandshakeSecret = TLS13DeriveSecret(Hash, HS, SBStrUtils.__Global.StrToUTF8("c hs traffic"), FHandshakeBuffer);
			FTLS13ServerTrafficSecret = TLS13DeriveSecret(Hash, HS, SBStrUtils.__Global.StrToUTF8("s hs traffic"), FHandshakeBuffer);
			FTLS13ClientTrafficSecret = FTLS13ClientHandshakeSecret;
			TLS13DeriveApplyEncryptionKeys(Hash, FTLS13ClientHandshakeSecret, FTLS13ServerTrafficSecret, true, true);

			TLS13SendEncryptedExtensions();
			if (FClientAuthentication)
				TLS13SendCertificateRequest();
			TLS13SendCertificateAndVerify();
			if (FError)
				return;
			TLS13SendFinished();

			byte[] MS = TLS13DerivePrincipalSecret(TSBTLS13SecrecyLevel.slMaster, Hash, FTLS13PSKSecret, FTLS13DHESecret);
			FTLS13PendingClientAppSecret = TLS13DeriveSecret(Hash, MS, SBStrUtils.__Global.StrToUTF8("c ap traffic"), FHandshakeBuffer);
			FTLS13ServerTrafficSecret = TLS13DeriveSecret(Hash, MS, SBStrUtils.__Global.StrToUTF8("s ap traffic"), FHandshakeBuffer);
			FTLS13ExporterMasterSecret = TLS13DeriveSecret(Hash, MS, SBStrUtils.__Global.StrToUTF8("exp master"), FHandshakeBuffer);
			FTLS1SecureParams.MasterSecret = MS;
			TLS13DeriveApplyEncryptionKeys(Hash, null, FTLS13ServerTrafficSecret, false, true);
			FServerState = TSBServerState.ssServerHelloDoneSent;
		}

		/// <summary>
		/// verify_data of a TLS 1.3 Finished: HMAC(HKDF-Expand-Label(BaseKey, "finished", "", Hash.length),
		/// Transcript-Hash) (RFC 8446 4.4.4).
		/// </summary>
		protected internal byte[] TLS13FinishedData(int Hash, byte[] BaseKey, byte[] Transcript)
		{
			int HLen = SBHashFunction.TElHashFunction.GetDigestSizeBits(Hash, null) >> 3;
			byte[] Key = HKDFExpandLabel(Hash, BaseKey, SBStrUtils.__Global.StrToUTF8("finished"), SBUtils.__Global.EmptyArray(), HLen);
			byte[] TH = SBHashFunction.TElHashFunction.Hash(Hash, Transcript, 0, (Transcript != null) ? Transcript.Length : 0);
			SBHashFunction.TElHMACKeyMaterial Km = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			SBHashFunction.TElHashFunction F = null;
			try
			{
				Km.Key = Key;
				F = new SBHashFunction.TElHashFunction(SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(Hash), Km);
				F.Update(TH, 0, TH.Length);
				return F.Finish();
			}
			finally
			{
				object o = F; SBUtils.__Global.FreeAndNil(ref o);
				o = Km; SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>The client's TLS 1.3 Finished: checked, then its application keys, the resumption secret and the open event.</summary>
		protected internal void TLS13ParseClientFinished(byte[] Msg, byte[] Body)
		{
			if (FCertReqSent && FAuthenticationLevel == TSBAuthenticationLevel.alRequireCert && FCertReqResult != TSBSSLCertReqResult.crrCertAndVerifyReceived)
			{
				// certificate_required (RFC 8446 4.4.2.4)
				SSLSendAlertAndClose(2, 116, true, false, true);
				return;
			}
			int Hash = TLS13HashAlgorithm();
			byte[] Expected = TLS13FinishedData(Hash, FTLS13ClientHandshakeSecret, FHandshakeBuffer);
			if (!SBUtils.__Global.CompareContent(Expected, Body))
			{
				FatalAlert(TSBAlertDescription.adDecryptError);
				return;
			}
			AddToHandshakeBuffer(Msg, 0, Msg.Length);
			FTLS13ResMasterSecret = TLS13DeriveSecret(Hash, FTLS1SecureParams.MasterSecret, SBStrUtils.__Global.StrToUTF8("res master"), FHandshakeBuffer);
			FTLS13ClientTrafficSecret = FTLS13PendingClientAppSecret;
			TLS13DeriveApplyEncryptionKeys(Hash, FTLS13ClientTrafficSecret, null, true, false);
			FServerState = TSBServerState.ssClientFinishedReceived;
			(FConnectionInfo as TElServerSSLConnectionInfo).Initialize2(SBSSLConstants.__Global.sbTLS13,
				__Global.TLS1Suites[FTLS1SecureParams.CipherSuite.Index], FLastChain, FClientCerts, GetSessionID(), false, SBSSLCommon.__Global.GetCurveByTlsCurve(FKeyExchangeGroup));
			DoOpenConnection();
			TLS13RegisterNewSession();
		}

		/// <summary>
		/// The client's TLS 1.3 Certificate (RFC 8446 4.4.2): request context, then the certificate
		/// entries; the end-entity certificate goes to OnCertificateValidate, which must accept it.
		/// </summary>
		protected internal void TLS13ParseClientCertificate(byte[] Body)
		{
			int Pos = 1 + Body[0];
			int End = Pos + 3 + ((Body[Pos] << 16) | (Body[Pos + 1] << 8) | Body[Pos + 2]);
			if (End != Body.Length)
				throw new ArgumentException("certificate list");
			Pos += 3;
			FClientCerts.Clear();
			while (Pos < End)
			{
				int L = (Body[Pos] << 16) | (Body[Pos + 1] << 8) | Body[Pos + 2];
				TElX509Certificate Cert = new TElX509Certificate(null);
				Cert.LoadFromBuffer(Body, Pos + 3, L);
				FClientCerts.Add(Cert, false);
				Pos += 3 + L;
				Pos += 2 + ReadUInt16(Body, Pos);
			}
			if (FClientCerts.Count == 0)
			{
				FCertReqResult = TSBSSLCertReqResult.crrEmptyCertReceived;
				return;
			}
			TSBCertificateValidity Validity = TSBCertificateValidity.cvInvalid;
			int Reason = 0;
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, FClientCerts[0], ref Validity, ref Reason);
			if (Validity != TSBCertificateValidity.cvOk)
			{
				FatalAlert(TSBAlertDescription.adBadCertificate);
				return;
			}
			FClientCertReceived = true;
			FCertReqResult = TSBSSLCertReqResult.crrCertReceived;
		}

		/// <summary>
		/// The client's TLS 1.3 CertificateVerify (RFC 8446 4.4.3): its signature over 64 spaces,
		/// "TLS 1.3, client CertificateVerify", 0 and the transcript hash, by the certificate's key.
		/// </summary>
		protected internal void TLS13ParseClientCertificateVerify(byte[] Msg, byte[] Body)
		{
			int Scheme = ReadUInt16(Body, 0);
			int SigLen = ReadUInt16(Body, 2);
			if (4 + SigLen != Body.Length)
				throw new ArgumentException("signature");
			byte[] Content = new byte[64];
			for (int i = 0; i < 64; i++)
				Content[i] = 0x20;
			Content = SBUtils.__Global.SBConcatArrays(Content, SBStrUtils.__Global.StrToUTF8("TLS 1.3, client CertificateVerify"));
			Content = SBUtils.__Global.SBConcatArrays(Content, new byte[] { 0 });
			Content = SBUtils.__Global.SBConcatArrays(Content, SBHashFunction.TElHashFunction.Hash(TLS13HashAlgorithm(), FHandshakeBuffer, 0, FHandshakeBuffer.Length));
			if (!TLS13VerifySignature(FClientCerts[0], Scheme, Content, Body, 4, SigLen))
			{
				FatalAlert(TSBAlertDescription.adDecryptError);
				return;
			}
			AddToHandshakeBuffer(Msg, 0, Msg.Length);
			FCertReqResult = TSBSSLCertReqResult.crrCertAndVerifyReceived;
		}

		/// <summary>Checks a TLS 1.3 signature (RSA-PSS, ECDSA or EdDSA scheme) with the certificate's public key.</summary>
		protected internal static bool TLS13VerifySignature(TElX509Certificate Cert, int Scheme, byte[] Data, byte[] Sig, int SigIndex, int SigLen)
		{
			return VerifySignatureScheme(Cert, Scheme, Data, Sig, SigIndex, SigLen, false);
		}

		/// <summary>
		/// Checks a signature of a SignatureScheme (RFC 8446 4.2.3; TLS 1.2 hash/signature pairs have
		/// the same codes): RSA-PSS, ECDSA, EdDSA and, when Pkcs1 is allowed (TLS 1.2), RSA PKCS#1 v1.5.
		/// </summary>
		protected internal static bool VerifySignatureScheme(TElX509Certificate Cert, int Scheme, byte[] Data, byte[] Sig, int SigIndex, int SigLen, bool Pkcs1)
		{
			// 0x08xx: the low byte names the hash (RSA-PSS); otherwise the high byte (RFC 5246 7.4.1.4.1)
			int H = ((Scheme >> 8) == 8) ? ((Scheme & 0xF) == 4 || (Scheme & 0xF) == 9 ? 4 : (Scheme & 0xF) == 5 || (Scheme & 0xF) == 0xA ? 5 : 6) : (Scheme >> 8);
			int Hash = (H == 2) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA1 : (H == 4) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256
				: (H == 5) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA384 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
			bool Pss = Scheme >= 0x0804 && Scheme <= 0x0806 || Scheme >= 0x0809 && Scheme <= 0x080B;
			bool V15 = Pkcs1 && (Scheme == 0x0401 || Scheme == 0x0501 || Scheme == 0x0601);
			bool Ecdsa = Scheme == 0x0403 || Scheme == 0x0503 || Scheme == 0x0603;
			TElPublicKeyCrypto Crypto;
			if (Pss || V15)
				Crypto = new TElRSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
			else if (Ecdsa)
				Crypto = new TElECDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
			else if (Scheme == 0x0807 || Scheme == 0x0808)
				Crypto = new TElEdDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
			else
				return false;
			try
			{
				Crypto.KeyMaterial = Cert.KeyMaterial;
				if (Pss)
				{
					TElRSAPublicKeyCrypto Rsa = (TElRSAPublicKeyCrypto)Crypto;
					Rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
					// MGF left unset: MGF1 with the signature's hash, as RFC 8446 4.2.3 wants
					Rsa.SaltSize = SBUtils.__Global.GetDigestSizeBytes(Hash);
					Rsa.HashAlgorithm = Hash;
				}
				else if (V15)
				{
					TElRSAPublicKeyCrypto Rsa = (TElRSAPublicKeyCrypto)Crypto;
					Rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					Rsa.UseAlgorithmPrefix = true;
					Rsa.HashAlgorithm = Hash;
				}
				else if (Ecdsa)
					((TElECDSAPublicKeyCrypto)Crypto).HashAlgorithm = Hash;
				Crypto.InputIsHash = false;
				return Crypto.VerifyDetached(Data, 0, Data.Length, Sig, SigIndex, SigLen) == TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			catch (SBBaseClasses.ESecureBlackboxError)
			{
				return false;
			}
			finally
			{
				object o = Crypto; SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>
		/// CertificateRequest of TLS 1.2 (RFC 5246 7.4.4): rsa_sign and ecdsa_sign, the signature
		/// schemes the server checks, and the names of the acceptable issuers (SaveCANames).
		/// </summary>
		protected internal void TLS1SendCertificateRequest()
		{
			int[] Schemes = { 0x0804, 0x0805, 0x0806, 0x0401, 0x0501, 0x0601, 0x0403, 0x0503, 0x0603 };
			byte[] Msg = new byte[4 + 2 + 2 * Schemes.Length + 16384];
			Msg[0] = 2;
			Msg[1] = 1;  // rsa_sign
			Msg[2] = 64; // ecdsa_sign
			Msg[3] = 0;
			Msg[4] = (byte)(2 * Schemes.Length);
			int Pos = 5;
			foreach (int S in Schemes)
			{
				Msg[Pos++] = (byte)(S >> 8);
				Msg[Pos++] = (byte)S;
			}
			int Size = 16000;
			SaveCANames(ref Msg, Pos, ref Size);
			FCertReqSent = true;
			TLS1SendOnHandshakeLayer(13, Msg, 0, Pos + Size);
		}

		/// <summary>The client's TLS 1.0-1.2 Certificate (RFC 5246 7.4.6); an empty one is allowed when only requested.</summary>
		protected internal void TLS1ParseClientCertificate(byte[] Body)
		{
			// the TLS 1.3 parser reads the same list after a request context
			TLS13ParseClientCertificate(SBUtils.__Global.SBConcatArrays(new byte[] { 0 }, TLS1AddEntryExtensions(Body)));
		}

		/// <summary>A TLS 1.2 certificate list with an empty extensions block after each entry (the TLS 1.3 layout).</summary>
		private static byte[] TLS1AddEntryExtensions(byte[] Body)
		{
			int End = 3 + ((Body[0] << 16) | (Body[1] << 8) | Body[2]);
			if (End != Body.Length)
				throw new ArgumentException("certificate list");
			byte[] Out = new byte[3];
			for (int Pos = 3; Pos < End; )
			{
				int L = (Body[Pos] << 16) | (Body[Pos + 1] << 8) | Body[Pos + 2];
				Out = SBUtils.__Global.SBConcatArrays(Out, SBUtils.__Global.CloneArray(Body, Pos, 3 + L));
				Out = SBUtils.__Global.SBConcatArrays(Out, new byte[] { 0, 0 });
				Pos += 3 + L;
			}
			int Total = Out.Length - 3;
			Out[0] = (byte)(Total >> 16);
			Out[1] = (byte)(Total >> 8);
			Out[2] = (byte)Total;
			return Out;
		}

		/// <summary>The client's TLS 1.2 CertificateVerify (RFC 5246 7.4.8): a signature over all handshake messages so far.</summary>
		protected internal void TLS1ParseClientCertificateVerify(byte[] Msg, byte[] Body)
		{
			int Scheme = ReadUInt16(Body, 0);
			int SigLen = ReadUInt16(Body, 2);
			if (4 + SigLen != Body.Length)
				throw new ArgumentException("signature");
			if (!VerifySignatureScheme(FClientCerts[0], Scheme, FHandshakeBuffer, Body, 4, SigLen, true))
			{
				FatalAlert(TSBAlertDescription.adDecryptError);
				return;
			}
			AddToHandshakeBuffer(Msg, 0, Msg.Length);
			FCertReqResult = TSBSSLCertReqResult.crrCertAndVerifyReceived;
		}

		/// <summary>
		/// The TLS 1.3 CertificateVerify scheme for the chosen certificate: the first scheme of the
		/// client's signature_algorithms its key can make (RFC 8446 4.4.3), with the public-key and
		/// hash algorithms, whether RSA signs PKCS#1 (legacy) instead of PSS, and the curve.
		/// Returns -1 when none fits.
		/// </summary>
		protected internal int SelectCertificateVerifyScheme(ref CertificateVerifyContext Ctx, ref int PKAlg, ref int HashAlg, ref bool Legacy, ref int Curve)
		{
			TElSignatureAlgorithmsSSLExtension SA = FPeerExtensions.SignatureAlgorithms;
			for (int i = 0; i < SA.Count; i++)
			{
				int S = SA.get_TLS13Algorithms(i);
				int SavedIndex = FCertificateIndex;
				FCertificateIndex = -1;
				bool Fits = CheckForCertificatePresence13(null, S) && FCertificateIndex >= 0 && FCertStorage[FCertificateIndex] == FindStorageCert(Ctx.Cert);
				FCertificateIndex = SavedIndex;
				if (!Fits)
					continue;
				Legacy = false;
				Curve = 0;
				switch (S)
				{
					case 0x0804: case 0x0805: case 0x0806:
					case 0x0809: case 0x080A: case 0x080B:
						PKAlg = 29697;
						HashAlg = (S & 0xF) == 4 || (S & 0xF) == 9 ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256
							: (S & 0xF) == 5 || (S & 0xF) == 0xA ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA384 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
						break;
					case 0x0403: case 0x0503: case 0x0603:
						PKAlg = 29702;
						HashAlg = (S == 0x0403) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256 : (S == 0x0503) ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA384 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
						break;
					case 0x0807: case 0x0808:
						PKAlg = 29707;
						HashAlg = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
						break;
					default:
						// PKCS#1 v1.5 and SHA-1 schemes are not allowed in a TLS 1.3 CertificateVerify (RFC 8446 4.4.3)
						continue;
				}
				Ctx.SigPKAlg = PKAlg;
				Ctx.SigHashAlg = HashAlg;
				return S;
			}
			return -1;
		}

		private TElX509Certificate FindStorageCert(TElX509Certificate Cert)
		{
			for (int i = 0; FCertStorage != null && i < FCertStorage.Count; i++)
				if (FCertStorage[i] == Cert || SBUtils.__Global.CompareContent(FCertStorage[i].CertificateBinary, Cert.CertificateBinary))
					return FCertStorage[i];
			return null;
		}

		/// <summary>Signs the CertificateVerify content with the certificate's key: RSA-PSS (PKCS#1 when Legacy), ECDSA or EdDSA.</summary>
		protected internal byte[] SignCertificateVerifyData(ref CertificateVerifyContext Ctx, byte[] Data, int PKAlg, int HashAlg, int Curve, bool Legacy)
		{
			SignContext S = new SignContext();
			S.Server = Ctx.Server;
			S.Cert = Ctx.Cert;
			S.SigPKAlg = PKAlg;
			S.SigHashAlg = HashAlg;
			return SignHandshakeData(ref S, Data, PKAlg, HashAlg, Curve, !Legacy);
		}
	}
}
