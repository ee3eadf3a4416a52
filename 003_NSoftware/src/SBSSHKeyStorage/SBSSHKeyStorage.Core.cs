using System;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using SBTypes;

namespace SBSSHKeyStorage
{
	/// <summary>
	/// Unit helpers of the SSH key storage: line reading of key files, SSH mpint writing, PKCS#1 /
	/// DSA private key blobs, and the PuTTY key-file derivations (PPK format versions 2 and 3).
	/// </summary>
	public partial class __Global
	{
		/// <summary>Skips the CR and LF bytes at Index, moving Index on and Size down by as many.</summary>
		public static void SkipEOL(byte[] Buf, ref int Index, ref int Size)
		{
			int len = Buf != null ? Buf.Length : 0;
			while (Size > 0 && Index < len && (Buf[Index] == 13 || Buf[Index] == 10))
			{
				Index++;
				Size--;
			}
		}

		/// <summary>
		/// Length of the line at Index (up to CR, LF or the end of Size). HasColon tells whether the
		/// line holds a ':' (an RFC 4716 header line rather than base64 body).
		/// </summary>
		public static int GetLine(byte[] Buf, int Index, int Size, ref bool HasColon)
		{
			int len = Buf != null ? Buf.Length : 0;
			int i = 0;
			HasColon = false;
			while (i < Size && Index + i < len && Buf[Index + i] != 13 && Buf[Index + i] != 10)
			{
				if (Buf[Index + i] == (byte)':')
					HasColon = true;
				i++;
			}
			return i;
		}

		/// <summary>SSH2 mpint of an unsigned big-endian value (RFC 4251 section 5).</summary>
		public static byte[] WriteInt(byte[] S)
		{
			int start = 0;
			int len = S != null ? S.Length : 0;
			while (start < len && S[start] == 0)
				start++;
			bool pad = start < len && S[start] >= 0x80;
			int n = len - start + (pad ? 1 : 0);
			byte[] res = new byte[4 + n];
			res[0] = (byte)(n >> 24);
			res[1] = (byte)(n >> 16);
			res[2] = (byte)(n >> 8);
			res[3] = (byte)n;
			if (len - start > 0)
				Array.Copy(S, start, res, 4 + (pad ? 1 : 0), len - start);
			return res;
		}

		internal static BigInteger ToBig(byte[] V)
		{
			if (V == null || V.Length == 0)
				return BigInteger.Zero;
			return new BigInteger(V, true, true);
		}

		internal static byte[] FromBig(BigInteger V)
		{
			if (V.IsZero)
				return new byte[] { 0 };
			return V.ToByteArray(true, true);
		}

		/// <summary>
		/// PKCS#1 RSAPrivateKey of the given parts; the CRT exponents are computed from D, P and Q.
		/// IQMP is the coefficient (Q^-1 mod P); when RecomputeCoefficient is set or IQMP is empty
		/// it is computed from P and Q.
		/// </summary>
		public static byte[] BuildPKCSRSABlob(byte[] N, byte[] E, byte[] D, byte[] P, byte[] Q, byte[] IQMP, bool RecomputeCoefficient)
		{
			BigInteger d = ToBig(D), p = ToBig(P), q = ToBig(Q);
			if (p.Sign <= 0 || q.Sign <= 0 || d.Sign <= 0)
				return SBUtils.__Global.EmptyArray();
			byte[] dp = FromBig(d % (p - 1));
			byte[] dq = FromBig(d % (q - 1));
			byte[] u = IQMP;
			if (RecomputeCoefficient || u == null || u.Length == 0)
				u = FromBig(BigInteger.ModPow(q, p - 2, p));
			byte[] res = null;
			int size = 0;
			SBRSA.__Global.EncodePrivateKey(N, E, D, P, Q, dp, dq, u, ref res, ref size);
			res = new byte[size];
			if (!SBRSA.__Global.EncodePrivateKey(N, E, D, P, Q, dp, dq, u, ref res, ref size))
				return SBUtils.__Global.EmptyArray();
			return SBUtils.__Global.CloneArray(res, 0, size);
		}

		/// <summary>DSA private key SEQUENCE {0, P, Q, G, Y, X}.</summary>
		public static byte[] BuildPKCSDSSBlob(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X)
		{
			byte[] res = null;
			int size = 0;
			SBDSA.__Global.EncodePrivateKey(P, Q, G, Y, X, ref res, ref size);
			res = new byte[size];
			if (!SBDSA.__Global.EncodePrivateKey(P, Q, G, Y, X, ref res, ref size))
				return SBUtils.__Global.EmptyArray();
			return SBUtils.__Global.CloneArray(res, 0, size);
		}

		/// <summary>
		/// PPK version 2 cipher key: SHA-1(00000000 || passphrase) || SHA-1(00000001 || passphrase),
		/// the first 32 bytes (AES-256 key; the IV is zero).
		/// </summary>
		public static byte[] PuTTYDeriveKey(string Passphrase)
		{
			byte[] pass = Encoding.UTF8.GetBytes(Passphrase ?? "");
			byte[] res = new byte[32];
			byte[] h0 = SHA1.HashData(SBUtils.__Global.SBConcatArrays(new byte[] { 0, 0, 0, 0 }, pass));
			byte[] h1 = SHA1.HashData(SBUtils.__Global.SBConcatArrays(new byte[] { 0, 0, 0, 1 }, pass));
			Array.Copy(h0, 0, res, 0, 20);
			Array.Copy(h1, 0, res, 20, 12);
			return res;
		}

		/// <summary>
		/// PPK version 3 key material: 80 bytes of Argon2 (type 0 d, 1 i, 2 id; version 0x13) over
		/// the passphrase: AES key (32), IV (16), MAC key (32).
		/// </summary>
		public static byte[] PuTTYDeriveKeyV3(string Passphrase, uint ArgonType, int Passes, int MemoryKiB, int Parallelism, byte[] Salt)
		{
			return SBArgon2.__Global.Argon2Hash((uint)Passes, (uint)MemoryKiB, (uint)Parallelism,
				Encoding.UTF8.GetBytes(Passphrase ?? ""), Salt, 80, ArgonType, 0x13);
		}

		/// <summary>
		/// PPK version 2 MAC: HMAC-SHA-1 keyed with SHA-1("putty-private-key-file-mac-key" || passphrase).
		/// </summary>
		public static TMessageDigest160 PuTTYHMACSimple(string Passphrase, byte[] Data)
		{
			byte[] key = SHA1.HashData(Encoding.UTF8.GetBytes("putty-private-key-file-mac-key" + (Passphrase ?? "")));
			byte[] mac = HMACSHA1.HashData(key, Data ?? new byte[0]);
			TMessageDigest160 res = new TMessageDigest160();
			SBUtils.__Global.ByteArrayToDigest160(mac, 0, ref res);
			return res;
		}

		/// <summary>PPK version 3 MAC: HMAC-SHA-256 keyed with the derived MAC key.</summary>
		public static TMessageDigest256 PuTTYHMACSimpleV3(byte[] Key, byte[] Data)
		{
			byte[] mac = HMACSHA256.HashData(Key ?? new byte[0], Data ?? new byte[0]);
			TMessageDigest256 res = new TMessageDigest256();
			SBUtils.__Global.ByteArrayToDigest256(mac, 0, ref res);
			return res;
		}
	}

	public partial class TElSSHKey
	{
		private const int SB_SSH_E_INVALID_PASSPHRASE = 3337;
		private const int SB_SSH_E_SMALL_BUFFER = 3335;

		public TElSSHKey() : base()
		{
			FHeaders = new SBStringList.TElStringList();
			Clear();
			FCurveID = -1;
			// OpenSSH's default bcrypt_pbkdf round count for new-format private keys.
			FKDFRounds = 16;
			FKDFSalt = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			object obj = FCert;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCert = null;
			if (FHeaders != null)
				FHeaders.Clear();
			SBUtils.__Global.ReleaseArrays(ref FKeyBlob, ref FRSAPrivateExponent, ref FDSSX, ref FECCD, ref FECEdPrivate);
			base.Destroy();
		}

		// Bit sizes of the entries of SSH2CurveIdentifierStrings.
		private static readonly int[] SSHCurveBits = new int[] { 256, 384, 521, 163, 192, 224, 233, 233, 283, 409, 409, 571, 256, 448 };

		protected internal static void TrimParam(ref byte[] Value)
		{
			hcx(ref Value);
		}

		protected internal int KLRead(byte[] Buf, int Index, int Size, byte[] FieldName, ref byte[] Res)
		{
			return hcy(Buf, Index, Size, FieldName, ref Res);
		}

		protected internal int HSKLRead(byte[] Buf, int Index, int Size, int Lines, ref byte[] Res)
		{
			return hcz(Buf, Index, Size, Lines, ref Res);
		}

		protected internal bool AESCBCDecryptPuTTY(byte[] Blob, int Index, int Size, byte[] Key, byte[] IV)
		{
			return hda(Blob, Index, Size, Key, IV);
		}

		protected internal bool HSKValidate(byte[] Blob, int Index, int Size)
		{
			return hdb(Blob, Index, Size);
		}

		/// <summary>
		/// Big-endian 32-bit value at Offset, as int (lengths of 2^31 and more come out negative,
		/// which the length checks refuse; check integers are cast back to uint); -1 when fewer
		/// than four bytes are left (Size counts the bytes the caller allows).
		/// </summary>
		protected internal int ReadLength(byte[] Buffer, int Size, int Offset)
		{
			int len = Buffer != null ? Buffer.Length : 0;
			if (Size < 4 || Offset < 0 || Offset + 4 > len)
				return -1;
			uint v = ((uint)Buffer[Offset] << 24) | ((uint)Buffer[Offset + 1] << 16) | ((uint)Buffer[Offset + 2] << 8) | Buffer[Offset + 3];
			return unchecked((int)v);
		}

		protected internal void SetKDFSalt(byte[] Value)
		{
			FKDFSalt = SBUtils.__Global.CloneArray(Value);
		}

		protected internal string GetComment()
		{
			return SBStrUtils.__Global.UTF8ToStr(FComment);
		}

		protected internal void SetComment(string Value)
		{
			FComment = SBStrUtils.__Global.StrToUTF8(Value);
		}

		protected internal string GetSubject()
		{
			return SBStrUtils.__Global.UTF8ToStr(FSubject);
		}

		protected internal void SetSubject(string Value)
		{
			FSubject = SBStrUtils.__Global.StrToUTF8(Value);
		}

		/// <summary>Keys held in memory can be exported; hardware-backed storages override this.</summary>
		protected internal virtual bool GetIsExtractable()
		{
			return true;
		}

		protected internal int GetBits()
		{
			switch (FAlgorithm)
			{
				case 0:
					return (int)__Global.ToBig(FRSAPublicModulus).GetBitLength();
				case 1:
					return (int)__Global.ToBig(FDSSP).GetBitLength();
				case 2:
				case 3:
					if (FCurveID >= 0 && FCurveID < SSHCurveBits.Length)
						return SSHCurveBits[FCurveID];
					return 0;
				default:
					return 0;
			}
		}

		/// <summary>DSA public value Y = G^X mod P.</summary>
		protected internal byte[] GetPublicKey()
		{
			BigInteger p = __Global.ToBig(FDSSP);
			if (p.Sign <= 0)
				return SBUtils.__Global.EmptyArray();
			return __Global.FromBig(BigInteger.ModPow(__Global.ToBig(FDSSG), __Global.ToBig(FDSSX), p));
		}

		/// <summary>Index of a library curve number in SSH2EllipticCurvesConversionTable, -1 if absent.</summary>
		protected internal static int SBBCurveToSSHCurve(int Curve)
		{
			int[] table = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable;
			for (int i = 0; i < table.Length; i++)
				if (table[i] == Curve)
					return i;
			return -1;
		}

		/// <summary>Rebuilds the SSH public key blob (RFC 4253 section 6.6) from the key fields.</summary>
		protected internal void RegenerateSSHBlob()
		{
			FSSHKeyBlob = GetKeyBlob();
		}

		private byte[] GetSSHBlobForFingerprint()
		{
			if ((FSSHKeyBlob != null ? FSSHKeyBlob.Length : 0) == 0)
				RegenerateSSHBlob();
			return FSSHKeyBlob ?? new byte[0];
		}

		private static string ColonHex(byte[] D)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < D.Length; i++)
			{
				if (i > 0)
					sb.Append(':');
				sb.Append(D[i].ToString("x2"));
			}
			return sb.ToString();
		}

		protected internal TMessageDigest128 GetFingerprintMD5()
		{
			TMessageDigest128 res = new TMessageDigest128();
			SBUtils.__Global.ByteArrayToDigest128(MD5.HashData(GetSSHBlobForFingerprint()), 0, ref res);
			return res;
		}

		/// <summary>MD5 of the public key blob as colon-separated lower-case hex pairs.</summary>
		protected internal string GetFingerprintMD5String()
		{
			return ColonHex(MD5.HashData(GetSSHBlobForFingerprint()));
		}

		protected internal TMessageDigest160 GetFingerprintSHA1()
		{
			TMessageDigest160 res = new TMessageDigest160();
			SBUtils.__Global.ByteArrayToDigest160(SHA1.HashData(GetSSHBlobForFingerprint()), 0, ref res);
			return res;
		}

		protected internal string GetFingerprintSHA1String()
		{
			return ColonHex(SHA1.HashData(GetSSHBlobForFingerprint()));
		}

		protected internal TMessageDigest256 GetFingerprintSHA256()
		{
			TMessageDigest256 res = new TMessageDigest256();
			SBUtils.__Global.ByteArrayToDigest256(SHA256.HashData(GetSSHBlobForFingerprint()), 0, ref res);
			return res;
		}

		/// <summary>SHA-256 of the public key blob in base64 without the trailing '=' padding.</summary>
		protected internal string GetFingerprintSHA256String()
		{
			return Convert.ToBase64String(SHA256.HashData(GetSSHBlobForFingerprint())).TrimEnd('=');
		}

		/// <summary>
		/// Loads a public key: one-line OpenSSH, RFC 4716 envelope, PEM (RSA) or SSH-1 text.
		/// Returns 0 or 3330.
		/// </summary>
		public int LoadPublicKey(byte[] Buffer, int Size)
		{
			if (Buffer == null || Size <= 0)
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			if (!ParsePublicKey(Buffer, Math.Min(Size, Buffer.Length)))
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			RegenerateSSHBlob();
			return 0;
		}

		public int LoadPublicKey(System.IO.Stream KeyStream)
		{
			byte[] buf = new byte[KeyStream.Length - KeyStream.Position];
			int read = 0;
			while (read < buf.Length)
			{
				int n = KeyStream.Read(buf, read, buf.Length - read);
				if (n <= 0)
					break;
				read += n;
			}
			return LoadPublicKey(buf, read);
		}

		public int LoadPublicKey(string PublicKeyFile)
		{
			try
			{
				using (System.IO.Stream stream = new System.IO.FileStream(PublicKeyFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					return LoadPublicKey(stream);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				return 3332;
			}
		}

		public int LoadPrivateKey(string PrivateKeyFile, string Passphrase = "")
		{
			try
			{
				using (System.IO.Stream stream = new System.IO.FileStream(PrivateKeyFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					return LoadPrivateKey(stream, Passphrase);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				return 3332;
			}
		}

		private static bool StartsWith(byte[] Buffer, int Size, string Prefix)
		{
			byte[] p = Encoding.ASCII.GetBytes(Prefix);
			return Size >= p.Length && (Buffer != null ? Buffer.Length : 0) >= p.Length && SBUtils.__Global.CompareMem(Buffer, 0, p, 0, p.Length);
		}

		/// <summary>
		/// Loads a private key from a key file image: PuTTY (v2/v3), the SSH.COM envelope, the
		/// "openssh-key-v1" format, PEM (PKCS#1 RSA/DSA/EC or PKCS#8), or unarmored DER. Returns 0,
		/// 3330 for an unknown or malformed file, 3337 for a missing or wrong passphrase.
		/// </summary>
		protected internal int ParsePrivateKey(byte[] Buffer, int Size, string Passphrase)
		{
			try
			{
				return ParsePrivateKeyFormats(Buffer, Size, Passphrase);
			}
			catch (Exception E)
			{
				// a parser meeting undecodable data (e.g. a wrong passphrase) reports a malformed key
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			}
		}

		private int ParsePrivateKeyFormats(byte[] Buffer, int Size, string Passphrase)
		{
			if (Buffer == null || Size <= 0)
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			if (Size > Buffer.Length)
				Size = Buffer.Length;
			Clear();
			int start = 0;
			while (start < Size && (Buffer[start] == 32 || Buffer[start] == 9 || Buffer[start] == 13 || Buffer[start] == 10))
				start++;
			if (start > 0)
			{
				Buffer = SBUtils.__Global.CloneArray(Buffer, start, Size - start);
				Size -= start;
			}
			int res;
			if (StartsWith(Buffer, Size, SBSSHConstants.__Global.PUTTYKEY_ID_V3))
				return ParsePuttyPrivateKey(Buffer, 0, Size, Passphrase, SBSSHConstants.__Global.PUTTYKEY_ID_V3);
			if (StartsWith(Buffer, Size, SBSSHConstants.__Global.PUTTYKEY_ID_V2))
				return ParsePuttyPrivateKey(Buffer, 0, Size, Passphrase, SBSSHConstants.__Global.PUTTYKEY_ID_V2);
			if (StartsWith(Buffer, Size, Encoding.ASCII.GetString(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER)))
				return ParseIETFEnvelopedKey(Buffer, Size, false, Passphrase) ? 0 : SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			if (StartsWith(Buffer, Size, "-----BEGIN "))
			{
				byte[] decoded = new byte[Size];
				int outSize = Size;
				string header = "";
				int pem = SBPEM.__Global.Decode(SBUtils.__Global.CloneArray(Buffer, 0, Size), ref decoded, Passphrase ?? "", ref outSize, ref header);
				if (pem == SBPEM.__Global.PEM_DECODE_RESULT_INVALID_PASSPHRASE)
					return SB_SSH_E_INVALID_PASSPHRASE;
				if (pem != 0)
					return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
				decoded = SBUtils.__Global.CloneArray(decoded, 0, outSize);
				if (header != null && header.IndexOf("OPENSSH PRIVATE KEY", StringComparison.Ordinal) >= 0)
				{
					res = ParseNewOpenSSHPrivateKey(decoded, outSize, Passphrase);
				}
				else if (header != null && (header.IndexOf("ENCRYPTED PRIVATE KEY", StringComparison.Ordinal) >= 0 || header.Trim() == "PRIVATE KEY"))
				{
					res = ParsePrivateKeyPKCS8(decoded, outSize, Passphrase) ? 0 : SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
					if (res == 0)
						FKeyFormat = TSBSSHKeyFormat.kfPKCS8;
				}
				else
				{
					res = TryParseBinaryPrivateKey(decoded, outSize, Passphrase);
					if (res == 0)
						FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
				}
				if (res == 0)
				{
					FIsPrivate = true;
					FIsPublic = true;
				}
				return res;
			}
			res = TryParseBinaryPrivateKey(Buffer, Size, Passphrase);
			if (res != 0)
			{
				res = ParsePrivateKeyPKCS8(Buffer, Size, Passphrase) ? 0 : SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
				if (res == 0)
					FKeyFormat = TSBSSHKeyFormat.kfPKCS8;
			}
			else
				FKeyFormat = TSBSSHKeyFormat.kfBinary;
			if (res == 0)
			{
				FIsPrivate = true;
				FIsPublic = true;
			}
			return res;
		}

		/// <summary>
		/// SSH-1 public key text "bits exponent modulus [comment]" with decimal numbers.
		/// </summary>
		protected internal bool ParsePublicKeySSH1(byte[] Buffer, int Size)
		{
			int len = Math.Min(Size, Buffer != null ? Buffer.Length : 0);
			int end = 0;
			while (end < len && Buffer[end] != 13 && Buffer[end] != 10)
				end++;
			string line = Encoding.UTF8.GetString(Buffer, 0, end);
			string[] parts = line.Split(new char[] { ' ' }, 4, StringSplitOptions.None);
			if (parts.Length < 3)
				return false;
			for (int i = 0; i < 3; i++)
			{
				if (parts[i].Length == 0)
					return false;
				foreach (char c in parts[i])
					if (c < '0' || c > '9')
						return false;
			}
			BigInteger e = BigInteger.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
			BigInteger n = BigInteger.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
			if (e.IsZero || n.IsZero)
				return false;
			FAlgorithm = SB_SSH_KEY_ALGORITHM_RSA;
			FRSAPublicExponent = __Global.FromBig(e);
			FRSAPublicModulus = __Global.FromBig(n);
			TrimParams();
			FComment = parts.Length > 3 ? Encoding.UTF8.GetBytes(parts[3]) : SBUtils.__Global.EmptyArray();
			FKeyFormat = TSBSSHKeyFormat.kfSSH1;
			return true;
		}

		// SSH.COM private key blob: uint32 magic, uint32 length, string key type, string cipher,
		// string of key data (3des-cbc with key MD5(P) || MD5(P || MD5(P)) and a zero IV);
		// the key data starts with its own uint32 length, then "ssh.com mpints" (uint32 bit count,
		// then the bytes).
		private const uint SSHCOM_MAGIC = 0x3f6ff9eb;

		private static bool ReadSSHCOMMPInt(byte[] B, ref int Pos, int End, out byte[] Value)
		{
			Value = null;
			if (Pos + 4 > End)
				return false;
			uint bits = SBSSHUtils.__Global.ReadLength(B, Pos, End);
			int bytes = (int)((bits + 7) / 8);
			if (bytes < 0 || Pos + 4 + bytes > End)
				return false;
			Value = SBUtils.__Global.CloneArray(B, Pos + 4, bytes);
			Pos += 4 + bytes;
			return true;
		}

		protected internal bool ParsePrivateKeySSHCOM(byte[] Buffer, int Size, string Passphrase)
		{
			try
			{
				if (Buffer == null || Size < 8 || SBSSHUtils.__Global.ReadLength(Buffer, 0, Size) != SSHCOM_MAGIC)
					return false;
				int pos = 8;
				string keyType = SBSSHUtils.__Global.ReadString(Buffer, pos, Size);
				pos += 4 + Encoding.UTF8.GetByteCount(keyType);
				string cipher = SBSSHUtils.__Global.ReadString(Buffer, pos, Size);
				pos += 4 + Encoding.UTF8.GetByteCount(cipher);
				byte[] data = SBSSHUtils.__Global.ReadBuffer(Buffer, pos, Size);
				if (cipher == "3des-cbc")
				{
					if (string.IsNullOrEmpty(Passphrase) || data.Length % 8 != 0)
						return false;
					byte[] pass = Encoding.UTF8.GetBytes(Passphrase);
					byte[] h1 = MD5.HashData(pass);
					byte[] h2 = MD5.HashData(SBUtils.__Global.SBConcatArrays(pass, h1));
					byte[] key = new byte[24];
					Array.Copy(h1, 0, key, 0, 16);
					Array.Copy(h2, 0, key, 16, 8);
					using (TripleDES des = TripleDES.Create())
					{
						des.Key = key;
						data = des.DecryptCbc(data, new byte[8], PaddingMode.None);
					}
				}
				else if (cipher != "none")
					return false;
				if (data.Length < 4)
					return false;
				int end = 4 + (int)SBSSHUtils.__Global.ReadLength(data, 0, data.Length);
				if (end > data.Length || end < 4)
					return false;
				int p = 4;
				if (keyType.StartsWith("if-modn{sign{rsa", StringComparison.Ordinal))
				{
					byte[] e, d, n, u, pp, q;
					if (!ReadSSHCOMMPInt(data, ref p, end, out e) || !ReadSSHCOMMPInt(data, ref p, end, out d) ||
						!ReadSSHCOMMPInt(data, ref p, end, out n) || !ReadSSHCOMMPInt(data, ref p, end, out u) ||
						!ReadSSHCOMMPInt(data, ref p, end, out pp) || !ReadSSHCOMMPInt(data, ref p, end, out q))
						return false;
					if (!(__Global.ToBig(pp) * __Global.ToBig(q)).Equals(__Global.ToBig(n)))
						return false;
					FAlgorithm = SB_SSH_KEY_ALGORITHM_RSA;
					FRSAPublicExponent = e;
					FRSAPrivateExponent = d;
					FRSAPublicModulus = n;
					FRSAP = pp;
					FRSAQ = q;
					TrimParams();
					FKeyBlob = __Global.BuildPKCSRSABlob(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, FRSAP, FRSAQ, null, true);
					FRSAIQMP = __Global.FromBig(BigInteger.ModPow(__Global.ToBig(FRSAQ), __Global.ToBig(FRSAP) - 2, __Global.ToBig(FRSAP)));
				}
				else if (keyType.StartsWith("dl-modp{sign{dsa", StringComparison.Ordinal))
				{
					if (p + 4 > end || SBSSHUtils.__Global.ReadLength(data, p, end) != 0)
						return false;
					p += 4;
					byte[] dp, dg, dq, dy, dx;
					if (!ReadSSHCOMMPInt(data, ref p, end, out dp) || !ReadSSHCOMMPInt(data, ref p, end, out dg) ||
						!ReadSSHCOMMPInt(data, ref p, end, out dq) || !ReadSSHCOMMPInt(data, ref p, end, out dy) ||
						!ReadSSHCOMMPInt(data, ref p, end, out dx))
						return false;
					FAlgorithm = SB_SSH_KEY_ALGORITHM_DSA;
					FDSSP = dp;
					FDSSG = dg;
					FDSSQ = dq;
					FDSSY = dy;
					FDSSX = dx;
					TrimParams();
					FKeyBlob = __Global.BuildPKCSDSSBlob(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX);
				}
				else
					return false;
				return (FKeyBlob != null ? FKeyBlob.Length : 0) > 0;
			}
			catch (SBBaseClasses.ESecureBlackboxError)
			{
				return false;
			}
			catch (CryptographicException)
			{
				return false;
			}
		}

		private static byte[] EOLBytes(TSBEOLMarker EOLMarker)
		{
			switch (EOLMarker)
			{
				case TSBEOLMarker.emCR:
					return new byte[] { 13 };
				case TSBEOLMarker.emLF:
					return new byte[] { 10 };
				case TSBEOLMarker.emNone:
					return new byte[0];
				default:
					return new byte[] { 13, 10 };
			}
		}

		// Frames of the key writers, shared with their helper routines: the key and the caller's
		// output buffer and size (public key), the key and the passphrase (SSH-1 private fields).
		private struct aev
		{
			public TElSSHKey hdy;
			public byte[] Buffer;
			public int Size;
		}

		private struct aew
		{
			public TElSSHKey hdz;
			public string Passphrase;
		}

		/// <summary>Number of significant bits of an unsigned big-endian value.</summary>
		private static int hdq(ref aew State, byte[] Value)
		{
			return (int)__Global.ToBig(Value).GetBitLength();
		}

		private static int PutOut(byte[] Data, ref byte[] Buffer, ref int Size)
		{
			if (Buffer == null || Size < Data.Length || Buffer.Length < Data.Length)
			{
				Size = Data.Length;
				return SB_SSH_E_SMALL_BUFFER;
			}
			Array.Copy(Data, 0, Buffer, 0, Data.Length);
			Size = Data.Length;
			return 0;
		}

		/// <summary>
		/// Writes the public key: the RFC 4716 envelope for kfIETF, otherwise the one-line OpenSSH
		/// form "algorithm base64 comment". A too small Buffer gives 3335 with Size set to the size
		/// needed.
		/// </summary>
		public int SavePublicKey(ref byte[] Buffer, ref int Size, TSBEOLMarker EOLMarker)
		{
			byte[] blob = GetKeyBlob();
			if ((blob != null ? blob.Length : 0) < 4 || !(FIsPublic || FIsPrivate))
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			string alg = SBSSHUtils.__Global.ReadString(blob, 0, blob.Length);
			string b64 = Convert.ToBase64String(blob);
			string comment = GetComment() ?? "";
			string eol = Encoding.ASCII.GetString(EOLBytes(EOLMarker));
			StringBuilder sb = new StringBuilder();
			if (FKeyFormat == TSBSSHKeyFormat.kfSSH1 && FAlgorithm == SB_SSH_KEY_ALGORITHM_RSA)
			{
				// "bits exponent modulus comment" and LF
				aev frame = new aev();
				frame.hdy = this;
				frame.Buffer = Buffer;
				frame.Size = Buffer == null ? 0 : Math.Min(Size, Buffer.Length);
				int r = WriteSSH1PublicKey(ref frame);
				Size = frame.Size;
				return r;
			}
			if (FKeyFormat == TSBSSHKeyFormat.kfIETF)
			{
				sb.Append(Encoding.ASCII.GetString(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER)).Append(eol);
				// Subject and Comment headers are brought in line with the key's fields first;
				// the other headers read with the key are written as they were.
				aev frame = new aev();
				frame.hdy = this;
				UpdateHeaders(ref frame);
				for (int i = 0; i < FHeaders.Count; i++)
					sb.Append(FHeaders[i]).Append(eol);
				for (int i = 0; i < b64.Length; i += 64)
					sb.Append(b64, i, Math.Min(64, b64.Length - i)).Append(eol);
				sb.Append(Encoding.ASCII.GetString(SBSSHConstants.__Global.SSHKEY_END_MARKER)).Append(eol);
			}
			else
			{
				sb.Append(alg).Append(' ').Append(b64);
				if (comment.Length > 0)
					sb.Append(' ').Append(comment);
				sb.Append(eol);
			}
			return PutOut(Encoding.UTF8.GetBytes(sb.ToString()), ref Buffer, ref Size);
		}

		/// <summary>
		/// Writes the private key as PEM (PKCS#1 "RSA PRIVATE KEY", "DSA PRIVATE KEY" or SEC 1
		/// "EC PRIVATE KEY"), encrypted when a passphrase is given. Other key kinds give 3330;
		/// a too small Buffer gives 3335 with Size set to the size needed.
		/// </summary>
		public int SavePrivateKey(ref byte[] Buffer, ref int Size, string Passphrase)
		{
			if (!FIsPrivate)
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			byte[] der = FKeyBlob;
			string header;
			if (FAlgorithm == SB_SSH_KEY_ALGORITHM_RSA)
			{
				header = "RSA PRIVATE KEY";
				if ((der != null ? der.Length : 0) == 0)
					der = __Global.BuildPKCSRSABlob(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, FRSAP, FRSAQ, FRSAIQMP, false);
			}
			else if (FAlgorithm == SB_SSH_KEY_ALGORITHM_DSA)
			{
				header = "DSA PRIVATE KEY";
				if ((der != null ? der.Length : 0) == 0)
					der = __Global.BuildPKCSDSSBlob(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX);
			}
			else if (FAlgorithm == SB_SSH_KEY_ALGORITHM_ECDSA)
				header = "EC PRIVATE KEY";
			else
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			if ((der != null ? der.Length : 0) == 0)
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			bool encrypt = !string.IsNullOrEmpty(Passphrase);
			byte[] pem = null;
			int pemSize = 0;
			SBPEM.__Global.Encode(der, ref pem, ref pemSize, header, encrypt, Passphrase ?? "");
			pem = new byte[pemSize];
			if (!SBPEM.__Global.Encode(der, ref pem, ref pemSize, header, encrypt, Passphrase ?? ""))
				return SB_SSH_E_KEY_FORMAT_UNSUPPORTED;
			return PutOut(SBUtils.__Global.CloneArray(pem, 0, pemSize), ref Buffer, ref Size);
		}
	}

	public partial class TElSSHMemoryKeyStorage
	{
		/// <summary>The keys (TElSSHKey) the storage owns.</summary>
		protected internal SBLists.TSBDisposableObjectList FList;
	}
}
