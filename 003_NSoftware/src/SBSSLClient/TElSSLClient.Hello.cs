using System;
using SBSSLCommon;
using SBSSLConstants;

namespace SBSSLClient
{
	/// <summary>
	/// The client's hello messages: the TLS ClientHello with its extensions and TLS 1.3 key
	/// shares (RFC 5246 7.4.1.2, RFC 8446 4.1.2), the SSL 3.0 ClientHello (RFC 6101 5.6.1.2), the
	/// SSL 3.0/TLS hello that offers both, and the SSL 2.0-compatible hello (RFC 5246 E.2).
	/// </summary>
	public partial class TElSSLClient
	{
		/// <summary>TLS 1.3 signature schemes offered when SignatureAlgorithms names none.</summary>
		protected internal static readonly int[] TLSDefaultSigSchemes = new int[] { 0x0804, 0x0805, 0x0806, 0x0401, 0x0501, 0x0601, 0x0403, 0x0503, 0x0603, 0x0201, 0x0203 };

		/// <summary>Named groups offered when ECCurves enables none: x25519, secp256r1, secp384r1.</summary>
		protected internal static readonly int[] TLSDefaultGroups = new int[] { 29, 23, 24 };

		/// <summary>Group the server asked for in a HelloRetryRequest; 0 when none.</summary>
		protected internal int FTLS13RetryGroup;

		/// <summary>The version the client's hello offered (the premaster secret of RSA key exchange starts with it).</summary>
		protected internal TSSLVersion FClientMaxVersion;

		/// <summary>An extension: 16-bit type, 16-bit length, data.</summary>
		protected internal static byte[] TLS1MakeExtension(int ExtType, byte[] Data)
		{
			int Len = (Data != null) ? Data.Length : 0;
			byte[] Res = new byte[4 + Len];
			Res[0] = (byte)(ExtType >> 8);
			Res[1] = (byte)ExtType;
			Res[2] = (byte)(Len >> 8);
			Res[3] = (byte)Len;
			if (Len > 0)
				SBUtils.__Global.SBMove(Data, 0, Res, 4, Len);
			return Res;
		}

		/// <summary>Data with a big-endian length prefix of LenBytes (1 or 2) bytes.</summary>
		protected internal static byte[] TLS1Vector(byte[] Data, int LenBytes)
		{
			int Len = (Data != null) ? Data.Length : 0;
			byte[] Res = new byte[LenBytes + Len];
			if (LenBytes == 2)
				Res[0] = (byte)(Len >> 8);
			Res[LenBytes - 1] = (byte)Len;
			if (Len > 0)
				SBUtils.__Global.SBMove(Data, 0, Res, LenBytes, Len);
			return Res;
		}

		/// <summary>Groups put first when enabled: x25519, secp256r1, secp384r1, secp521r1, x448, the FFDHE groups.</summary>
		protected internal static readonly int[] TLSPreferredGroups = new int[] { 29, 23, 24, 25, 30, 256, 257, 258, 259, 260 };

		/// <summary>
		/// The named groups to offer: those ECCurves enables, the preferred modern groups first
		/// (the others follow in their order), or the defaults when none is enabled.
		/// </summary>
		protected internal int[] TLS1OfferedGroups()
		{
			int Count = FExtensions.ECCurves.GetCurveCount();
			if (Count == 0)
				return TLSDefaultGroups;
			System.Collections.Generic.List<int> Res = new System.Collections.Generic.List<int>();
			foreach (int G in TLSPreferredGroups)
				if (FExtensions.ECCurves.IsCurveEnabled(G))
					Res.Add(G);
			for (int i = 0; i < Count; i++)
				if (!Res.Contains(FExtensions.ECCurves.GetCurve(i)))
					Res.Add(FExtensions.ECCurves.GetCurve(i));
			return Res.ToArray();
		}

		/// <summary>The signature schemes to offer (RFC 5246 7.4.1.4.1 pairs, RFC 8446 4.2.3 codes).</summary>
		protected internal int[] TLS1OfferedSigSchemes()
		{
			int Count = FExtensions.SignatureAlgorithms.Count;
			if (Count == 0)
				return TLSDefaultSigSchemes;
			int[] Res = new int[Count];
			for (int i = 0; i < Count; i++)
				Res[i] = FExtensions.SignatureAlgorithms.get_TLS13Algorithms(i);
			return Res;
		}

		/// <summary>
		/// A TLS 1.3 key share of the group (RFC 8446 4.2.8): x25519 and x448 are made here (random scalar
		/// times the base point 9 or 5, RFC 7748 6), the NIST curves by .NET's ECDiffieHellman, the NIST curves by the engine's EC generator.
		/// Returns the index in the key-share list.
		/// </summary>
		protected internal int TLS13GenerateKeyShare(int Group)
		{
			if (Group == 29)
			{
				TElSSLKeyShareInfo Info = new TElSSLKeyShareInfo();
				byte[] Priv = new byte[32];
				SBRandom.__Global.SBRndGenerate(Priv, 0, 32);
				byte[] BasePoint = new byte[32];
				BasePoint[0] = 9;
				byte[] Pub = new byte[32];
				SBEdMath.__Global.CryptoScalarMult25519(Priv, BasePoint, Pub);
				Info.KexAlgorithm = 29;
				Info.PrivateValue = Priv;
				Info.PublicValue = Pub;
				return FKeyShareInfos.Add(Info);
			}
			if (Group == 30)
			{
				TElSSLKeyShareInfo Info = new TElSSLKeyShareInfo();
				byte[] Priv = new byte[56];
				SBRandom.__Global.SBRndGenerate(Priv, 0, 56);
				byte[] BasePoint = new byte[56];
				BasePoint[0] = 5;
				byte[] Pub = new byte[56];
				SBEdMath.__Global.CryptoScalarMult448(Priv, BasePoint, Pub);
				Info.KexAlgorithm = 30;
				Info.PrivateValue = Priv;
				Info.PublicValue = Pub;
				return FKeyShareInfos.Add(Info);
			}
			System.Security.Cryptography.ECCurve Curve;
			if (TLS1NistCurve(Group, out Curve))
			{
				using (System.Security.Cryptography.ECDiffieHellman Ecdh = System.Security.Cryptography.ECDiffieHellman.Create(Curve))
				{
					System.Security.Cryptography.ECParameters P = Ecdh.ExportParameters(true);
					TElSSLKeyShareInfo Info = new TElSSLKeyShareInfo();
					Info.KexAlgorithm = Group;
					Info.PrivateValue = P.D;
					Info.PublicValue = SBUtils.__Global.SBConcatArrays(new byte[] { 4 }, SBUtils.__Global.SBConcatArrays(P.Q.X, P.Q.Y));
					return FKeyShareInfos.Add(Info);
				}
			}
			return GenerateECDHEKeyShare(Group);
		}

		/// <summary>The .NET curve of the NIST groups secp256r1 (23), secp384r1 (24) and secp521r1 (25).</summary>
		protected internal static bool TLS1NistCurve(int Group, out System.Security.Cryptography.ECCurve Curve)
		{
			switch (Group)
			{
				case 23: Curve = System.Security.Cryptography.ECCurve.NamedCurves.nistP256; return true;
				case 24: Curve = System.Security.Cryptography.ECCurve.NamedCurves.nistP384; return true;
				case 25: Curve = System.Security.Cryptography.ECCurve.NamedCurves.nistP521; return true;
				default: Curve = default(System.Security.Cryptography.ECCurve); return false;
			}
		}

		/// <summary>
		/// The (EC)DH shared secret of our share and the peer's: for the NIST groups the x coordinate
		/// of the shared point, computed by .NET's ECDiffieHellman (the peer point must be an
		/// uncompressed point on the curve); the other groups through the engine (x25519/x448 by
		/// SBEdMath, FFDHE).
		/// </summary>
		protected internal byte[] TLS1SharedSecret(TElSSLKeyShareInfo Local, TElSSLKeyShare Remote)
		{
			System.Security.Cryptography.ECCurve Curve;
			if (!TLS1NistCurve(Local.KexAlgorithm, out Curve))
			{
				if (Local.KexAlgorithm >= 256 && Local.KexAlgorithm <= 260)
					return TLS13CalculateSharedFFDHESecret(Local, Remote);
				return TLS13CalculateSharedECDHESecret(Local, Remote);
			}
			byte[] Point = Remote.Share;
			int Half = (Local.PublicValue.Length - 1) / 2;
			if (Point == null || Point.Length != 1 + 2 * Half || Point[0] != 4)
				throw new EElSSLError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), "Invalid key share");
			System.Security.Cryptography.ECParameters Own = new System.Security.Cryptography.ECParameters();
			Own.Curve = Curve;
			Own.D = Local.PrivateValue;
			Own.Q = new System.Security.Cryptography.ECPoint { X = SBUtils.__Global.CloneArray(Local.PublicValue, 1, Half), Y = SBUtils.__Global.CloneArray(Local.PublicValue, 1 + Half, Half) };
			System.Security.Cryptography.ECParameters Peer = new System.Security.Cryptography.ECParameters();
			Peer.Curve = Curve;
			Peer.Q = new System.Security.Cryptography.ECPoint { X = SBUtils.__Global.CloneArray(Point, 1, Half), Y = SBUtils.__Global.CloneArray(Point, 1 + Half, Half) };
			using (System.Security.Cryptography.ECDiffieHellman Mine = System.Security.Cryptography.ECDiffieHellman.Create(Own))
			using (System.Security.Cryptography.ECDiffieHellman Theirs = System.Security.Cryptography.ECDiffieHellman.Create(Peer))
				return Mine.DeriveRawSecretAgreement(Theirs.PublicKey);
		}

		/// <summary>
		/// The ClientHello extensions for the versions offered: server_name, supported_groups,
		/// ec_point_formats, signature_algorithms, extended_master_secret and renegotiation_info
		/// for TLS 1.0-1.2; supported_versions, key_share (and the cookie of a HelloRetryRequest)
		/// when TLS 1.3 is offered.
		/// </summary>
		protected internal byte[] TLS1BuildClientHelloExtensions(bool Retry)
		{
			byte[] Res = SBUtils.__Global.EmptyArray();
			bool Tls13 = VersionEnabled(SBSSLConstants.__Global.sbTLS13) && !FUseDTLS;
			bool Tls12 = VersionEnabled(SBSSLConstants.__Global.sbTLS12);
			// server_name (RFC 6066 3): the names set, else the remote host when it is not an address
			string Host = null;
			if (FExtensions.ServerName.Enabled && FExtensions.ServerName.Count > 0)
				Host = FExtensions.ServerName[0].Name;
			else if (!string.IsNullOrEmpty(FRemoteHost) && !System.Net.IPAddress.TryParse(FRemoteHost, out _))
				Host = FRemoteHost;
			if (!string.IsNullOrEmpty(Host))
			{
				byte[] Name = SBStrUtils.__Global.StrToUTF8(Host);
				byte[] Entry = SBUtils.__Global.SBConcatArrays(new byte[] { 0 }, TLS1Vector(Name, 2));
				Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(0, TLS1Vector(Entry, 2)));
			}
			// supported_groups (RFC 8422 5.1.1, RFC 8446 4.2.7)
			int[] Groups = TLS1OfferedGroups();
			byte[] G = new byte[Groups.Length * 2];
			for (int i = 0; i < Groups.Length; i++)
			{
				G[2 * i] = (byte)(Groups[i] >> 8);
				G[2 * i + 1] = (byte)Groups[i];
			}
			Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(10, TLS1Vector(G, 2)));
			// ec_point_formats: uncompressed only (RFC 8422 5.1.2)
			Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(11, new byte[] { 1, 0 }));
			// signature_algorithms (TLS 1.2 and 1.3)
			if (Tls12 || Tls13)
			{
				int[] Schemes = TLS1OfferedSigSchemes();
				byte[] S = new byte[Schemes.Length * 2];
				for (int i = 0; i < Schemes.Length; i++)
				{
					S[2 * i] = (byte)(Schemes[i] >> 8);
					S[2 * i + 1] = (byte)Schemes[i];
				}
				Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(13, TLS1Vector(S, 2)));
			}
			// ALPN (RFC 7301)
			if (FExtensions.AppLayerProtocolNegotiation.Enabled && FExtensions.AppLayerProtocolNegotiation.ProtocolList.Count > 0)
			{
				byte[] List = SBUtils.__Global.EmptyArray();
				for (int i = 0; i < FExtensions.AppLayerProtocolNegotiation.ProtocolList.Count; i++)
					List = SBUtils.__Global.SBConcatArrays(List, TLS1Vector(FExtensions.AppLayerProtocolNegotiation.ProtocolList[i], 1));
				Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(16, TLS1Vector(List, 2)));
			}
			// extended_master_secret (RFC 7627): offered when UseExtendedMasterSecret is set, the switch the key derivation reads
			if (FUseExtendedMasterSecret)
				Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(23, null));
			// renegotiation_info (RFC 5746 3.5): empty on the first handshake, else the last client verify data
			byte[] Reneg = (FRenegotiating && FLastClientVerify != null) ? FLastClientVerify : SBUtils.__Global.EmptyArray();
			Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(0xFF01, TLS1Vector(Reneg, 1)));
			if (Tls13)
			{
				// supported_versions (RFC 8446 4.2.1)
				byte[] V = SBUtils.__Global.EmptyArray();
				if (VersionEnabled(SBSSLConstants.__Global.sbTLS13)) V = SBUtils.__Global.SBConcatArrays(V, new byte[] { 3, 4 });
				if (VersionEnabled(SBSSLConstants.__Global.sbTLS12)) V = SBUtils.__Global.SBConcatArrays(V, new byte[] { 3, 3 });
				if (VersionEnabled(SBSSLConstants.__Global.sbTLS11)) V = SBUtils.__Global.SBConcatArrays(V, new byte[] { 3, 2 });
				if (VersionEnabled(SBSSLConstants.__Global.sbTLS1)) V = SBUtils.__Global.SBConcatArrays(V, new byte[] { 3, 1 });
				Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(43, TLS1Vector(V, 1)));
				// psk_key_exchange_modes: psk_dhe_ke (RFC 8446 4.2.9), so tickets can be issued
				Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(45, new byte[] { 1, 1 }));
				// key_share (RFC 8446 4.2.8): the first offered group, and secp256r1 beside x25519;
				// after a HelloRetryRequest only the group the server asked for
				if (!Retry)
				{
					ClearKeyShareInfos();
					TLS13GenerateKeyShare(Groups[0]);
					if (Groups[0] == 29 && Array.IndexOf(Groups, 23) >= 0)
						TLS13GenerateKeyShare(23);
				}
				else
				{
					ClearKeyShareInfos();
					TLS13GenerateKeyShare(FTLS13RetryGroup);
				}
				byte[] Shares = SBUtils.__Global.EmptyArray();
				for (int i = 0; i < FKeyShareInfos.Count; i++)
				{
					TElSSLKeyShareInfo Info = (TElSSLKeyShareInfo)FKeyShareInfos[i];
					byte[] Entry = new byte[] { (byte)(Info.KexAlgorithm >> 8), (byte)Info.KexAlgorithm };
					Shares = SBUtils.__Global.SBConcatArrays(Shares, SBUtils.__Global.SBConcatArrays(Entry, TLS1Vector(Info.PublicValue, 2)));
				}
				Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(51, TLS1Vector(Shares, 2)));
				if (Retry && FExtensions.Cookie.Cookie != null && FExtensions.Cookie.Cookie.Length > 0)
					Res = SBUtils.__Global.SBConcatArrays(Res, TLS1MakeExtension(44, TLS1Vector(FExtensions.Cookie.Cookie, 2)));
			}
			return Res;
		}

		/// <summary>
		/// Sends the TLS ClientHello (RFC 5246 7.4.1.2; RFC 8446 4.1.2 with legacy_version 3.3,
		/// a 32-byte legacy session id and the TLS 1.3 extensions). Retry answers a
		/// HelloRetryRequest (the same random, only the requested key share) or a DTLS
		/// HelloVerifyRequest (the same random, with the cookie).
		/// </summary>
		protected internal void TLS1SendClientHello(bool Retry)
		{
			bool Tls13 = VersionEnabled(SBSSLConstants.__Global.sbTLS13) && !FUseDTLS;
			if (!Retry)
			{
				FTLS1ClientRandom = new byte[32];
				SBRandom.__Global.SBRndGenerate(FTLS1ClientRandom, 0, 32);
				if (Tls13)
				{
					FTLS1SessionID = new byte[32];
					SBRandom.__Global.SBRndGenerate(FTLS1SessionID, 0, 32);
				}
				else if (!FRenegotiating)
					FTLS1SessionID = SBUtils.__Global.EmptyArray();
			}
			byte Major = FSSLVersion.Major;
			byte Minor = FSSLVersion.Minor;
			if (FVersion == SBSSLConstants.__Global.sbTLS13)
			{
				Major = 3;
				Minor = 3;
			}
			byte[] Suites = SBUtils.__Global.EmptyArray();
			for (int i = 0; i < FTLS1CipherSuites.Length; i++)
				Suites = SBUtils.__Global.SBConcatArrays(Suites, new byte[] { FTLS1CipherSuites[i].First, FTLS1CipherSuites[i].Second });
			if (FExtensions.FallbackConnection)
				Suites = SBUtils.__Global.SBConcatArrays(Suites, new byte[] { 0x56, 0x00 });
			FClientMaxVersion = new TSSLVersion { Major = Major, Minor = Minor };
			byte[] Body = new byte[] { Major, Minor };
			Body = SBUtils.__Global.SBConcatArrays(Body, FTLS1ClientRandom);
			Body = SBUtils.__Global.SBConcatArrays(Body, TLS1Vector(FTLS1SessionID, 1));
			if (FUseDTLS)
				Body = SBUtils.__Global.SBConcatArrays(Body, TLS1Vector(FDTLSCookie, 1));
			Body = SBUtils.__Global.SBConcatArrays(Body, TLS1Vector(Suites, 2));
			Body = SBUtils.__Global.SBConcatArrays(Body, new byte[] { 1, 0 });
			Body = SBUtils.__Global.SBConcatArrays(Body, TLS1Vector(TLS1BuildClientHelloExtensions(Retry), 2));
			TLS1EnsureTranscriptRoom(Body.Length + 12);
			TLS1SendOnHandshakeLayer(TSSL3HandshakeType.htClientHello, Body, 0, Body.Length);
			FTLS1State = TSSL3State.st3ClientHelloSent;
		}

		/// <summary>Grows the transcript buffer when a message would not fit.</summary>
		protected internal void TLS1EnsureTranscriptRoom(int Len)
		{
			if (FByteHandshakeBufferIndex + Len > FByteHandshakeBuffer.Length)
			{
				byte[] NewBuf = new byte[Math.Max(FByteHandshakeBuffer.Length * 2, FByteHandshakeBufferIndex + Len)];
				SBUtils.__Global.SBMove(FByteHandshakeBuffer, 0, NewBuf, 0, FByteHandshakeBufferIndex);
				FByteHandshakeBuffer = NewBuf;
			}
		}

		/// <summary>The SSL 3.0 ClientHello (RFC 6101 5.6.1.2): version 3.0, no extensions.</summary>
		protected internal void SSL3SendClientHello()
		{
			FSSL3ClientRandom = new byte[32];
			SBRandom.__Global.SBRndGenerate(FSSL3ClientRandom, 0, 32);
			byte[] Suites = SBUtils.__Global.EmptyArray();
			for (int i = 0; i < FSSL3CipherSuites.Length; i++)
				Suites = SBUtils.__Global.SBConcatArrays(Suites, new byte[] { FSSL3CipherSuites[i].First, FSSL3CipherSuites[i].Second });
			byte[] SessionID = (FRenegotiating && FSSL3SessionID != null) ? FSSL3SessionID : SBUtils.__Global.EmptyArray();
			FClientMaxVersion = new TSSLVersion { Major = 3, Minor = 0 };
			byte[] Body = SBUtils.__Global.SBConcatArrays(new byte[] { 3, 0 }, FSSL3ClientRandom);
			Body = SBUtils.__Global.SBConcatArrays(Body, TLS1Vector(SessionID, 1));
			Body = SBUtils.__Global.SBConcatArrays(Body, TLS1Vector(Suites, 2));
			Body = SBUtils.__Global.SBConcatArrays(Body, new byte[] { 1, 0 });
			SBUtils.__Global.SBMove(Body, 0, FOutBuffer, 9, Body.Length);
			SSL3SendOnHandshakeLayer(TSSL3HandshakeType.htClientHello, FOutBuffer, 9, Body.Length);
			FSSL3State = TSSL3State.st3ClientHelloSent;
		}

		/// <summary>
		/// The hello of a client that takes SSL 3.0 or TLS 1.0: the SSL 3.0 hello sent with the
		/// highest TLS version enabled and the TLS suites ahead of the SSL 3.0 ones, so a TLS
		/// server can pick TLS (the same random serves both; no extensions).
		/// </summary>
		protected internal void SSL3TLS1SendClientHello()
		{
			FSSL3ClientRandom = new byte[32];
			SBRandom.__Global.SBRndGenerate(FSSL3ClientRandom, 0, 32);
			FTLS1ClientRandom = SBUtils.__Global.CloneArray(FSSL3ClientRandom);
			byte Minor = (byte)(VersionEnabled(SBSSLConstants.__Global.sbTLS12) ? 3 : VersionEnabled(SBSSLConstants.__Global.sbTLS11) ? 2 : 1);
			byte[] Suites = SBUtils.__Global.EmptyArray();
			if (FTLS1CipherSuites != null)
				for (int i = 0; i < FTLS1CipherSuites.Length; i++)
					Suites = SBUtils.__Global.SBConcatArrays(Suites, new byte[] { FTLS1CipherSuites[i].First, FTLS1CipherSuites[i].Second });
			for (int i = 0; i < FSSL3CipherSuites.Length; i++)
				Suites = SBUtils.__Global.SBConcatArrays(Suites, new byte[] { FSSL3CipherSuites[i].First, FSSL3CipherSuites[i].Second });
			FClientMaxVersion = new TSSLVersion { Major = 3, Minor = Minor };
			byte[] Body = SBUtils.__Global.SBConcatArrays(new byte[] { 3, Minor }, FSSL3ClientRandom);
			Body = SBUtils.__Global.SBConcatArrays(Body, new byte[] { 0 });
			Body = SBUtils.__Global.SBConcatArrays(Body, TLS1Vector(Suites, 2));
			Body = SBUtils.__Global.SBConcatArrays(Body, new byte[] { 1, 0 });
			SBUtils.__Global.SBMove(Body, 0, FOutBuffer, 9, Body.Length);
			SSL3SendOnHandshakeLayer(TSSL3HandshakeType.htClientHello, FOutBuffer, 9, Body.Length);
			FSSL3State = TSSL3State.st3ClientHelloSent;
			// the TLS record and handshake layers read the answer; a 3.0 ServerHello is handed to the SSL 3.0 parser
			FVersion = (short)(Minor == 3 ? SBSSLConstants.__Global.sbTLS12 : Minor == 2 ? SBSSLConstants.__Global.sbTLS11 : SBSSLConstants.__Global.sbTLS1);
			FSSLVersion = new TSSLVersion { Major = 3, Minor = Minor };
			FTLS1State = TSSL3State.st3ClientHelloSent;
		}

		/// <summary>
		/// The SSL 2.0-compatible ClientHello (RFC 5246 E.2, RFC 6101 E.1): msg_type 1, the
		/// highest version, 3-byte cipher specs (TLS/SSL 3.0 suites as 0x00 xx yy, then the SSL 2.0
		/// kinds), no session id, a 32-byte challenge that becomes the client random. Its message
		/// bytes start the transcript.
		/// </summary>
		protected internal void SSL23SendClientHello()
		{
			byte[] Challenge = new byte[32];
			SBRandom.__Global.SBRndGenerate(Challenge, 0, 32);
			FSSL2Challenge = SBUtils.__Global.CloneArray(Challenge);
			FSSL3ClientRandom = SBUtils.__Global.CloneArray(Challenge);
			FTLS1ClientRandom = SBUtils.__Global.CloneArray(Challenge);
			byte Minor = (byte)(VersionEnabled(SBSSLConstants.__Global.sbTLS12) ? 3 : VersionEnabled(SBSSLConstants.__Global.sbTLS11) ? 2
				: VersionEnabled(SBSSLConstants.__Global.sbTLS1) ? 1 : 0);
			byte[] Specs = SBUtils.__Global.EmptyArray();
			if (FTLS1CipherSuites != null)
				for (int i = 0; i < FTLS1CipherSuites.Length; i++)
					Specs = SBUtils.__Global.SBConcatArrays(Specs, new byte[] { 0, FTLS1CipherSuites[i].First, FTLS1CipherSuites[i].Second });
			if (FSSL3CipherSuites != null)
				for (int i = 0; i < FSSL3CipherSuites.Length; i++)
					Specs = SBUtils.__Global.SBConcatArrays(Specs, new byte[] { 0, FSSL3CipherSuites[i].First, FSSL3CipherSuites[i].Second });
			if (FSSL2ClientCipherSuites != null)
				for (int i = 0; i < FSSL2ClientCipherSuites.Length; i++)
					Specs = SBUtils.__Global.SBConcatArrays(Specs, new byte[] { FSSL2ClientCipherSuites[i].First, FSSL2ClientCipherSuites[i].Second, FSSL2ClientCipherSuites[i].Third });
			FClientMaxVersion = new TSSLVersion { Major = 3, Minor = Minor };
			byte[] Msg = new byte[] { 1, 3, Minor, (byte)(Specs.Length >> 8), (byte)Specs.Length, 0, 0, 0, 32 };
			Msg = SBUtils.__Global.SBConcatArrays(Msg, Specs);
			Msg = SBUtils.__Global.SBConcatArrays(Msg, Challenge);
			FByteHandshakeBufferIndex = 0;
			TLS1EnsureTranscriptRoom(Msg.Length);
			SSL3AddToHash(Msg, 0, Msg.Length);
			byte[] Header = new byte[] { (byte)(0x80 | (Msg.Length >> 8)), (byte)Msg.Length };
			DoSend(SBUtils.__Global.SBConcatArrays(Header, Msg));
			// The answer is an SSL 3.0 or TLS ServerHello record: the record layer of the
			// highest version offered reads it, the ServerHello fixes the version.
			if (Minor == 0)
			{
				FVersion = SBSSLConstants.__Global.sbSSL3;
				FSSL3State = TSSL3State.st3ClientHelloSent;
			}
			else
			{
				FVersion = (short)(Minor == 3 ? SBSSLConstants.__Global.sbTLS12 : Minor == 2 ? SBSSLConstants.__Global.sbTLS11 : SBSSLConstants.__Global.sbTLS1);
				FSSLVersion = new TSSLVersion { Major = 3, Minor = Minor };
				FTLS1State = TSSL3State.st3ClientHelloSent;
			}
		}
	}
}
