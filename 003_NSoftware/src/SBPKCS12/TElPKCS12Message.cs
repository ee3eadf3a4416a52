using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using SBASN1Tree;
using SBBaseClasses;
using SBX509;

namespace SBPKCS12
{
	/// <summary>
	/// A PKCS#12 (PFX) message: reads and writes certificates and their private keys protected
	/// by a password. Algorithm codes 29185 to 29190 stand for the PKCS#12 password-based schemes
	/// 1.2.840.113549.1.12.1.1 to .6 (29187 is SHA-1 with 3-key triple DES, 29189 SHA-1 with
	/// 128-bit RC2); PBES2 with PBKDF2 and AES or triple DES is read as well.
	/// </summary>
	public class TElPKCS12Message : TSBDisposableBase
	{
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
		protected internal string FPassword = "";
		protected internal int FIterations = 2048;
		protected internal int FKeyEncryptionAlgorithm = 29187;
		protected internal int FCertEncryptionAlgorithm = 29189;
		protected internal int FPBES2EncryptionAlgorithm;
		protected internal bool FCheckFormatOnly;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		public override void Destroy()
		{
			FCertificates.Free();
			base.Destroy();
		}

		public SBCustomCertStorage.TElMemoryCertStorage Certificates { get { return FCertificates; } }
		public string Password { get { return FPassword; } set { FPassword = value; } }
		public int Iterations { get { return FIterations; } set { FIterations = value; } }
		public int KeyEncryptionAlgorithm { get { return FKeyEncryptionAlgorithm; } set { FKeyEncryptionAlgorithm = value; } }
		public int CertEncryptionAlgorithm { get { return FCertEncryptionAlgorithm; } set { FCertEncryptionAlgorithm = value; } }
		public int PBES2EncryptionAlgorithm { get { return FPBES2EncryptionAlgorithm; } set { FPBES2EncryptionAlgorithm = value; } }
		public bool CheckFormatOnly { get { return FCheckFormatOnly; } set { FCheckFormatOnly = value; } }
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager { get { return FCryptoProviderManager; } set { FCryptoProviderManager = value; } }

		private static readonly byte[] OID_DATA = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 };
		private static readonly byte[] OID_ENCRYPTED_DATA = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x06 };
		private static readonly byte[] OID_PKCS12_PBE = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x01 };
		private static readonly byte[] OID_PBES2 = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0D };
		private static readonly byte[] OID_PBKDF2 = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0C };
		private static readonly byte[] OID_HMAC_PREFIX = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02 };
		private static readonly byte[] OID_AES_PREFIX = { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01 };
		private static readonly byte[] OID_DES_EDE3_CBC = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x03, 0x07 };
		private static readonly byte[] OID_SHA1 = { 0x2B, 0x0E, 0x03, 0x02, 0x1A };
		private static readonly byte[] OID_HASH_PREFIX = { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02 };
		private static readonly byte[] OID_RSA_ENCRYPTION = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };

		#region Loading

		/// <summary>
		/// Returns 0, or a SB_PKCS12_ERROR_* code. With CheckFormatOnly only the outer structure is
		/// checked and SB_PKCS12_ERROR_FORMAT_CHECK_SUCCEEDED is returned.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer)
		{
			FCertificates.Clear();
			TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Buffer == null || Buffer.Length == 0)
					return __Global.SB_PKCS12_ERROR_NO_DATA;
				if (!Root.LoadFromBuffer(Buffer) || Root.Count < 1 || !Root.GetField(0).CheckType(0x30, true))
					return __Global.SB_PKCS12_ERROR_INVALID_ASN_DATA;
				TElASN1ConstrainedTag Pfx = (TElASN1ConstrainedTag)Root.GetField(0);
				if (Pfx.Count < 2 || !Pfx.GetField(0).CheckType(0x02, false) || !Pfx.GetField(1).CheckType(0x30, true))
					return __Global.SB_PKCS12_ERROR_INVALID_DATA;
				byte[] Version = ((TElASN1SimpleTag)Pfx.GetField(0)).Content;
				if (Version == null || Version.Length != 1 || Version[0] != 3)
					return __Global.SB_PKCS12_ERROR_INVALID_VERSION;
				byte[] AuthSafe = ReadDataContentInfo((TElASN1ConstrainedTag)Pfx.GetField(1));
				if (AuthSafe == null)
					return __Global.SB_PKCS12_ERROR_INVALID_CONTENT;
				if (FCheckFormatOnly)
					return __Global.SB_PKCS12_ERROR_FORMAT_CHECK_SUCCEEDED;
				byte[][] Passwords = PasswordForms(FPassword);
				if (Pfx.Count > 2)
				{
					if (!Pfx.GetField(2).CheckType(0x30, true))
						return __Global.SB_PKCS12_ERROR_INVALID_MAC_DATA;
					int R = CheckMac((TElASN1ConstrainedTag)Pfx.GetField(2), AuthSafe, ref Passwords);
					if (R != 0)
						return R;
				}
				return ReadAuthenticatedSafe(AuthSafe, Passwords[0]);
			}
			catch (CryptographicException)
			{
				return __Global.SB_PKCS12_ERROR_INVALID_PASSWORD;
			}
			finally
			{
				Root.Free();
			}
		}

		/// <summary>
		/// The PKCS#12 password forms to try: BMPString with its terminating zero, and for an
		/// empty password also the empty string.
		/// </summary>
		private static byte[][] PasswordForms(string Password)
		{
			byte[] Bmp = System.Text.Encoding.BigEndianUnicode.GetBytes((Password ?? "") + "\0");
			if (string.IsNullOrEmpty(Password))
				return new byte[][] { Bmp, new byte[0] };
			return new byte[][] { Bmp };
		}

		private int CheckMac(TElASN1ConstrainedTag MacData, byte[] AuthSafe, ref byte[][] Passwords)
		{
			if (MacData.Count < 2 || !MacData.GetField(0).CheckType(0x30, true) || !MacData.GetField(1).CheckType(0x04, false))
				return __Global.SB_PKCS12_ERROR_INVALID_MAC_DATA;
			TElASN1ConstrainedTag Digest = (TElASN1ConstrainedTag)MacData.GetField(0);
			if (Digest.Count != 2 || !Digest.GetField(0).CheckType(0x30, true) || !Digest.GetField(1).CheckType(0x04, false))
				return __Global.SB_PKCS12_ERROR_INVALID_MAC_DATA;
			TElASN1ConstrainedTag Alg = (TElASN1ConstrainedTag)Digest.GetField(0);
			if (Alg.Count < 1 || !Alg.GetField(0).CheckType(0x06, false))
				return __Global.SB_PKCS12_ERROR_INVALID_MAC_DATA;
			HashAlgorithmName Hash;
			if (!HashByOID(((TElASN1SimpleTag)Alg.GetField(0)).Content, out Hash))
				return __Global.SB_PKCS12_ERROR_INVALID_MAC_DATA;
			byte[] Expected = ((TElASN1SimpleTag)Digest.GetField(1)).Content;
			byte[] Salt = ((TElASN1SimpleTag)MacData.GetField(1)).Content;
			int Iter = 1;
			if (MacData.Count > 2 && MacData.GetField(2).CheckType(0x02, false))
				Iter = __Global.BufToInt(((TElASN1SimpleTag)MacData.GetField(2)).Content);
			foreach (byte[] P in Passwords)
			{
				byte[] Key = Pkcs12Kdf(Hash, P, Salt, Iter, __Global.SB_PKCS12_KEYDERIVATION_ID_MAC, HashSize(Hash));
				using (IncrementalHash H = IncrementalHash.CreateHMAC(Hash, Key))
				{
					H.AppendData(AuthSafe);
					if (SBUtils.__Global.CompareContent(H.GetHashAndReset(), Expected))
					{
						Passwords = new byte[][] { P };
						return 0;
					}
				}
			}
			return __Global.SB_PKCS12_ERROR_INVALID_PASSWORD;
		}

		/// <summary>
		/// ContentInfo of type data: returns the octets of its content, or null.
		/// </summary>
		private static byte[] ReadDataContentInfo(TElASN1ConstrainedTag CI)
		{
			if (CI.Count != 2 || !CI.GetField(0).CheckType(0x06, false) || !CI.GetField(1).CheckType(0xA0, true))
				return null;
			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)CI.GetField(0)).Content, OID_DATA))
				return null;
			TElASN1ConstrainedTag Explicit = (TElASN1ConstrainedTag)CI.GetField(1);
			if (Explicit.Count != 1)
				return null;
			return OctetContent(Explicit.GetField(0));
		}

		/// <summary>
		/// The octets of an OCTET STRING, primitive or constructed from segments.
		/// </summary>
		private static byte[] OctetContent(TElASN1CustomTag Tag)
		{
			if (!Tag.IsConstrained)
				return ((TElASN1SimpleTag)Tag).Content ?? new byte[0];
			TElASN1ConstrainedTag C = (TElASN1ConstrainedTag)Tag;
			List<byte> Result = new List<byte>();
			for (int i = 0; i < C.Count; i++)
				Result.AddRange(OctetContent(C.GetField(i)));
			return Result.ToArray();
		}

		private static TElASN1ConstrainedTag Parse(byte[] Data)
		{
			TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
			if (!T.LoadFromBuffer(Data) || T.Count != 1 || !T.GetField(0).IsConstrained)
			{
				T.Free();
				return null;
			}
			return T;
		}

		private class KeyEntry
		{
			public byte[] LocalKeyID;
			public byte[] PrivateKey;
		}

		private class CertEntry
		{
			public byte[] LocalKeyID;
			public TElX509Certificate Cert;
		}

		private int ReadAuthenticatedSafe(byte[] AuthSafe, byte[] Password)
		{
			TElASN1ConstrainedTag T = Parse(AuthSafe);
			if (T == null)
				return __Global.SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA;
			List<KeyEntry> Keys = new List<KeyEntry>();
			List<CertEntry> Certs = new List<CertEntry>();
			try
			{
				TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)T.GetField(0);
				for (int i = 0; i < Seq.Count; i++)
				{
					if (!Seq.GetField(i).CheckType(0x30, true))
						return __Global.SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA;
					TElASN1ConstrainedTag CI = (TElASN1ConstrainedTag)Seq.GetField(i);
					if (CI.Count < 2 || !CI.GetField(0).CheckType(0x06, false) || !CI.GetField(1).CheckType(0xA0, true))
						return __Global.SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA;
					byte[] Type = ((TElASN1SimpleTag)CI.GetField(0)).Content;
					byte[] SafeContents;
					if (SBUtils.__Global.CompareContent(Type, OID_DATA))
						SafeContents = ReadDataContentInfo(CI);
					else if (SBUtils.__Global.CompareContent(Type, OID_ENCRYPTED_DATA))
					{
						TElASN1ConstrainedTag ED = (TElASN1ConstrainedTag)CI.GetField(1);
						if (ED.Count != 1 || !ED.GetField(0).CheckType(0x30, true))
							return __Global.SB_PKCS12_ERROR_INVALID_CONTENT;
						TElASN1ConstrainedTag EDSeq = (TElASN1ConstrainedTag)ED.GetField(0);
						if (EDSeq.Count < 2 || !EDSeq.GetField(1).CheckType(0x30, true))
							return __Global.SB_PKCS12_ERROR_INVALID_CONTENT;
						TElASN1ConstrainedTag ECI = (TElASN1ConstrainedTag)EDSeq.GetField(1);
						if (ECI.Count < 3 || !ECI.GetField(1).CheckType(0x30, true))
							return __Global.SB_PKCS12_ERROR_INVALID_CONTENT;
						byte[] Encrypted = OctetContent(ECI.GetField(2));
						int R = Decrypt((TElASN1ConstrainedTag)ECI.GetField(1), Password, Encrypted, out SafeContents);
						if (R != 0)
							return R;
					}
					else
						continue;
					if (SafeContents == null)
						return __Global.SB_PKCS12_ERROR_INVALID_CONTENT;
					int Res = ReadSafeContents(SafeContents, Password, Keys, Certs);
					if (Res != 0)
						return Res;
				}
				foreach (CertEntry C in Certs)
				{
					foreach (KeyEntry K in Keys)
					{
						bool Match = (C.LocalKeyID != null && K.LocalKeyID != null) ?
							SBUtils.__Global.CompareContent(C.LocalKeyID, K.LocalKeyID) : C.Cert.KeyCorresponds(K.PrivateKey);
						if (Match)
						{
							C.Cert.LoadKeyFromBuffer(K.PrivateKey);
							break;
						}
					}
					FCertificates.Add(C.Cert, true);
				}
				return 0;
			}
			finally
			{
				foreach (CertEntry C in Certs)
					C.Cert.Free();
				T.Free();
			}
		}

		private int ReadSafeContents(byte[] Data, byte[] Password, List<KeyEntry> Keys, List<CertEntry> Certs)
		{
			TElASN1ConstrainedTag T = Parse(Data);
			if (T == null)
				return __Global.SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS;
			try
			{
				TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)T.GetField(0);
				for (int i = 0; i < Seq.Count; i++)
				{
					TElASN1ConstrainedTag Bag = Seq.GetField(i).CheckType(0x30, true) ? (TElASN1ConstrainedTag)Seq.GetField(i) : null;
					if (Bag == null || Bag.Count < 2 || !Bag.GetField(0).CheckType(0x06, false) || !Bag.GetField(1).CheckType(0xA0, true)
						|| ((TElASN1ConstrainedTag)Bag.GetField(1)).Count != 1)
						return __Global.SB_PKCS12_ERROR_INVALID_SAFE_BAG;
					byte[] BagId = ((TElASN1SimpleTag)Bag.GetField(0)).Content;
					TElASN1CustomTag Value = ((TElASN1ConstrainedTag)Bag.GetField(1)).GetField(0);
					byte[] LocalKeyID = Bag.Count > 2 ? FindLocalKeyID(Bag.GetField(2)) : null;
					if (SBUtils.__Global.CompareContent(BagId, __Global.SB_OID_KEY_BAG))
					{
						byte[] Key = PrivateKeyFromInfo(Value);
						if (Key == null)
							return __Global.SB_PKCS12_ERROR_INVALID_PRIVATE_KEY;
						Keys.Add(new KeyEntry { LocalKeyID = LocalKeyID, PrivateKey = Key });
					}
					else if (SBUtils.__Global.CompareContent(BagId, __Global.SB_OID_PKCS8_SHROUDED_KEY_BAG))
					{
						TElASN1ConstrainedTag EPKI = Value.CheckType(0x30, true) ? (TElASN1ConstrainedTag)Value : null;
						if (EPKI == null || EPKI.Count != 2 || !EPKI.GetField(0).CheckType(0x30, true))
							return __Global.SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG;
						byte[] Plain;
						int R = Decrypt((TElASN1ConstrainedTag)EPKI.GetField(0), Password, OctetContent(EPKI.GetField(1)), out Plain);
						if (R != 0)
							return R;
						TElASN1ConstrainedTag PKI = Parse(Plain);
						if (PKI == null)
							return __Global.SB_PKCS12_ERROR_INVALID_PASSWORD;
						try
						{
							byte[] Key = PrivateKeyFromInfo(PKI.GetField(0));
							if (Key == null)
								return __Global.SB_PKCS12_ERROR_INVALID_PRIVATE_KEY;
							Keys.Add(new KeyEntry { LocalKeyID = LocalKeyID, PrivateKey = Key });
						}
						finally
						{
							PKI.Free();
						}
					}
					else if (SBUtils.__Global.CompareContent(BagId, __Global.SB_OID_CERT_BAG))
					{
						TElASN1ConstrainedTag CB = Value.CheckType(0x30, true) ? (TElASN1ConstrainedTag)Value : null;
						if (CB == null || CB.Count != 2 || !CB.GetField(0).CheckType(0x06, false) || !CB.GetField(1).CheckType(0xA0, true)
							|| ((TElASN1ConstrainedTag)CB.GetField(1)).Count != 1)
							return __Global.SB_PKCS12_ERROR_INVALID_CERT_BAG;
						if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)CB.GetField(0)).Content, __Global.SB_OID_CERT_TYPE_X509))
							continue;
						TElX509Certificate Cert = new TElX509Certificate((TSBComponentBase)null);
						Cert.LoadFromBuffer(OctetContent(((TElASN1ConstrainedTag)CB.GetField(1)).GetField(0)));
						Certs.Add(new CertEntry { LocalKeyID = LocalKeyID, Cert = Cert });
					}
					else if (SBUtils.__Global.CompareContent(BagId, __Global.SB_OID_SAFE_CONTENTS_BAG))
					{
						int R = ReadSafeContents(__Global.EncodeTagBytes(Value), Password, Keys, Certs);
						if (R != 0)
							return R;
					}
				}
				return 0;
			}
			finally
			{
				T.Free();
			}
		}

		private static byte[] FindLocalKeyID(TElASN1CustomTag Attrs)
		{
			if (!Attrs.CheckType(0x31, true))
				return null;
			TElASN1ConstrainedTag Set = (TElASN1ConstrainedTag)Attrs;
			for (int i = 0; i < Set.Count; i++)
			{
				TElASN1ConstrainedTag A = Set.GetField(i).CheckType(0x30, true) ? (TElASN1ConstrainedTag)Set.GetField(i) : null;
				if (A != null && A.Count == 2 && A.GetField(0).CheckType(0x06, false) && A.GetField(1).CheckType(0x31, true)
					&& SBUtils.__Global.CompareContent(((TElASN1SimpleTag)A.GetField(0)).Content, __Global.SB_OID_LOCAL_KEY_ID)
					&& ((TElASN1ConstrainedTag)A.GetField(1)).Count > 0)
					return OctetContent(((TElASN1ConstrainedTag)A.GetField(1)).GetField(0));
			}
			return null;
		}

		/// <summary>
		/// The privateKey octets of a PrivateKeyInfo (for RSA a PKCS#1 RSAPrivateKey), or null.
		/// </summary>
		private static byte[] PrivateKeyFromInfo(TElASN1CustomTag Tag)
		{
			TElASN1ConstrainedTag PKI = Tag.CheckType(0x30, true) ? (TElASN1ConstrainedTag)Tag : null;
			if (PKI == null || PKI.Count < 3 || !PKI.GetField(0).CheckType(0x02, false) || !PKI.GetField(2).CheckType(0x04, false))
				return null;
			return ((TElASN1SimpleTag)PKI.GetField(2)).Content;
		}

		#endregion

		#region Password-based encryption

		private static bool HashByOID(byte[] OID, out HashAlgorithmName Hash)
		{
			Hash = HashAlgorithmName.SHA1;
			if (SBUtils.__Global.CompareContent(OID, OID_SHA1))
				return true;
			if (OID != null && OID.Length == OID_HASH_PREFIX.Length + 1 && SBUtils.__Global.CompareContent(SBUtils.__Global.CloneArray(OID, 0, OID_HASH_PREFIX.Length), OID_HASH_PREFIX))
			{
				switch (OID[OID.Length - 1])
				{
					case 1: Hash = HashAlgorithmName.SHA256; return true;
					case 2: Hash = HashAlgorithmName.SHA384; return true;
					case 3: Hash = HashAlgorithmName.SHA512; return true;
				}
			}
			return false;
		}

		private static int HashSize(HashAlgorithmName Hash)
		{
			if (Hash == HashAlgorithmName.SHA256) return 32;
			if (Hash == HashAlgorithmName.SHA384) return 48;
			if (Hash == HashAlgorithmName.SHA512) return 64;
			return 20;
		}

		/// <summary>
		/// The PKCS#12 key derivation (RFC 7292 appendix B.2).
		/// </summary>
		internal static byte[] Pkcs12Kdf(HashAlgorithmName Hash, byte[] Password, byte[] Salt, int Iterations, int ID, int N)
		{
			int U = HashSize(Hash);
			int V = U > 32 ? 128 : 64;
			byte[] D = new byte[V];
			for (int i = 0; i < V; i++)
				D[i] = (byte)ID;
			int SLen = Salt.Length == 0 ? 0 : V * ((Salt.Length + V - 1) / V);
			int PLen = Password.Length == 0 ? 0 : V * ((Password.Length + V - 1) / V);
			byte[] I = new byte[SLen + PLen];
			for (int i = 0; i < SLen; i++)
				I[i] = Salt[i % Salt.Length];
			for (int i = 0; i < PLen; i++)
				I[SLen + i] = Password[i % Password.Length];
			byte[] Result = new byte[N];
			int Done = 0;
			using (IncrementalHash H = IncrementalHash.CreateHash(Hash))
			{
				while (true)
				{
					H.AppendData(D);
					H.AppendData(I);
					byte[] A = H.GetHashAndReset();
					for (int r = 1; r < Iterations; r++)
					{
						H.AppendData(A);
						A = H.GetHashAndReset();
					}
					int Take = Math.Min(U, N - Done);
					Array.Copy(A, 0, Result, Done, Take);
					Done += Take;
					if (Done >= N)
						break;
					byte[] B = new byte[V];
					for (int i = 0; i < V; i++)
						B[i] = A[i % U];
					for (int j = 0; j < I.Length; j += V)
					{
						int Carry = 1;
						for (int k = V - 1; k >= 0; k--)
						{
							Carry += I[j + k] + B[k];
							I[j + k] = (byte)Carry;
							Carry >>= 8;
						}
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Key and IV lengths of the PKCS#12 scheme n (1.2.840.113549.1.12.1.n); false for the RC4
		/// schemes, which are not supported.
		/// </summary>
		private static bool Pkcs12Scheme(int N, out int KeyLen, out bool IsRC2)
		{
			KeyLen = 0;
			IsRC2 = false;
			switch (N)
			{
				case 3: KeyLen = 24; return true;
				case 4: KeyLen = 16; return true;
				case 5: KeyLen = 16; IsRC2 = true; return true;
				case 6: KeyLen = 5; IsRC2 = true; return true;
			}
			return false;
		}

		private static SymmetricAlgorithm Pkcs12Cipher(byte[] Key, byte[] IV, bool IsRC2)
		{
			SymmetricAlgorithm C;
			if (IsRC2)
			{
				RC2 R = RC2.Create();
				R.EffectiveKeySize = Key.Length * 8;
				R.KeySize = Key.Length * 8;
				C = R;
			}
			else
			{
				C = TripleDES.Create();
				if (Key.Length == 16)
				{
					byte[] K = new byte[24];
					Array.Copy(Key, 0, K, 0, 16);
					Array.Copy(Key, 0, K, 16, 8);
					Key = K;
				}
			}
			C.Key = Key;
			C.IV = IV;
			C.Mode = CipherMode.CBC;
			C.Padding = PaddingMode.PKCS7;
			return C;
		}

		/// <summary>
		/// Decrypts with the scheme of the AlgorithmIdentifier Alg. Returns 0, or an error code.
		/// </summary>
		private int Decrypt(TElASN1ConstrainedTag Alg, byte[] Password, byte[] Data, out byte[] Plain)
		{
			Plain = null;
			if (Alg.Count < 2 || !Alg.GetField(0).CheckType(0x06, false) || !Alg.GetField(1).CheckType(0x30, true))
				return __Global.SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS;
			byte[] OID = ((TElASN1SimpleTag)Alg.GetField(0)).Content;
			TElASN1ConstrainedTag Params = (TElASN1ConstrainedTag)Alg.GetField(1);
			if (OID.Length == OID_PKCS12_PBE.Length + 1 && SBUtils.__Global.CompareContent(SBUtils.__Global.CloneArray(OID, 0, OID_PKCS12_PBE.Length), OID_PKCS12_PBE))
			{
				int KeyLen;
				bool IsRC2;
				if (!Pkcs12Scheme(OID[OID.Length - 1], out KeyLen, out IsRC2))
					return __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM;
				byte[] Salt = null;
				int Iter = 0;
				if (!__Global.ProcessPBEAlgorithmParams(__Global.EncodeTagBytes(Params), ref Salt, ref Iter))
					return __Global.SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS;
				byte[] Key = Pkcs12Kdf(HashAlgorithmName.SHA1, Password, Salt, Iter, __Global.SB_PKCS12_KEYDERIVATION_ID_KEY, KeyLen);
				byte[] IV = Pkcs12Kdf(HashAlgorithmName.SHA1, Password, Salt, Iter, __Global.SB_PKCS12_KEYDERIVATION_ID_IV, 8);
				using (SymmetricAlgorithm C = Pkcs12Cipher(Key, IV, IsRC2))
					Plain = C.CreateDecryptor().TransformFinalBlock(Data, 0, Data.Length);
				return 0;
			}
			if (SBUtils.__Global.CompareContent(OID, OID_PBES2))
				return DecryptPBES2(Params, Password, Data, out Plain);
			return __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM;
		}

		/// <summary>
		/// PBES2 with PBKDF2 (HMAC-SHA1/256/384/512) and AES-CBC or triple DES-CBC. PBKDF2 takes
		/// the password as UTF-8 without a terminator.
		/// </summary>
		private int DecryptPBES2(TElASN1ConstrainedTag Params, byte[] Password, byte[] Data, out byte[] Plain)
		{
			Plain = null;
			int Err = __Global.SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS;
			if (Params.Count != 2 || !Params.GetField(0).CheckType(0x30, true) || !Params.GetField(1).CheckType(0x30, true))
				return Err;
			TElASN1ConstrainedTag Kdf = (TElASN1ConstrainedTag)Params.GetField(0);
			TElASN1ConstrainedTag Enc = (TElASN1ConstrainedTag)Params.GetField(1);
			if (Kdf.Count != 2 || !Kdf.GetField(1).CheckType(0x30, true) || !SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Kdf.GetField(0)).Content, OID_PBKDF2))
				return __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM;
			TElASN1ConstrainedTag KP = (TElASN1ConstrainedTag)Kdf.GetField(1);
			if (KP.Count < 2 || !KP.GetField(0).CheckType(0x04, false) || !KP.GetField(1).CheckType(0x02, false))
				return Err;
			byte[] Salt = ((TElASN1SimpleTag)KP.GetField(0)).Content;
			int Iter = __Global.BufToInt(((TElASN1SimpleTag)KP.GetField(1)).Content);
			HashAlgorithmName Prf = HashAlgorithmName.SHA1;
			for (int i = 2; i < KP.Count; i++)
				if (KP.GetField(i).CheckType(0x30, true))
				{
					byte[] PrfOID = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)KP.GetField(i)).GetField(0)).Content;
					if (PrfOID.Length != OID_HMAC_PREFIX.Length + 1 || !SBUtils.__Global.CompareContent(SBUtils.__Global.CloneArray(PrfOID, 0, OID_HMAC_PREFIX.Length), OID_HMAC_PREFIX))
						return __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM;
					switch (PrfOID[PrfOID.Length - 1])
					{
						case 7: Prf = HashAlgorithmName.SHA1; break;
						case 9: Prf = HashAlgorithmName.SHA256; break;
						case 10: Prf = HashAlgorithmName.SHA384; break;
						case 11: Prf = HashAlgorithmName.SHA512; break;
						default: return __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM;
					}
				}
			if (Enc.Count != 2 || !Enc.GetField(0).CheckType(0x06, false) || !Enc.GetField(1).CheckType(0x04, false))
				return Err;
			byte[] EncOID = ((TElASN1SimpleTag)Enc.GetField(0)).Content;
			byte[] IV = ((TElASN1SimpleTag)Enc.GetField(1)).Content;
			SymmetricAlgorithm C;
			int KeyLen;
			if (SBUtils.__Global.CompareContent(EncOID, OID_DES_EDE3_CBC))
			{
				C = TripleDES.Create();
				KeyLen = 24;
			}
			else if (EncOID.Length == OID_AES_PREFIX.Length + 1 && SBUtils.__Global.CompareContent(SBUtils.__Global.CloneArray(EncOID, 0, OID_AES_PREFIX.Length), OID_AES_PREFIX)
				&& (EncOID[EncOID.Length - 1] == 2 || EncOID[EncOID.Length - 1] == 22 || EncOID[EncOID.Length - 1] == 42))
			{
				C = Aes.Create();
				KeyLen = EncOID[EncOID.Length - 1] == 2 ? 16 : EncOID[EncOID.Length - 1] == 22 ? 24 : 32;
			}
			else
				return __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM;
			byte[] Pwd = System.Text.Encoding.UTF8.GetBytes(FPassword ?? "");
			using (C)
			{
				C.Key = Rfc2898DeriveBytes.Pbkdf2(Pwd, Salt, Iter, Prf, KeyLen);
				C.IV = IV;
				C.Mode = CipherMode.CBC;
				C.Padding = PaddingMode.PKCS7;
				Plain = C.CreateDecryptor().TransformFinalBlock(Data, 0, Data.Length);
			}
			return 0;
		}

		#endregion

		#region Saving

		/// <summary>
		/// Writes the certificates (encrypted with CertEncryptionAlgorithm) and their private keys
		/// (shrouded with KeyEncryptionAlgorithm), MACed with HMAC-SHA1. Returns 0, or
		/// SB_PKCS12_ERROR_BUFFER_TOO_SMALL with Size set to the length needed, or another code.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if (FCertificates.Count == 0)
				return __Global.SB_PKCS12_ERROR_NO_CERTIFICATES;
			int KeyScheme = FKeyEncryptionAlgorithm - 29184;
			int CertScheme = FCertEncryptionAlgorithm - 29184;
			int L;
			bool R2;
			if (!Pkcs12Scheme(KeyScheme, out L, out R2) || !Pkcs12Scheme(CertScheme, out L, out R2))
				return __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM;
			byte[] Password = PasswordForms(FPassword)[0];
			List<byte[]> CertBags = new List<byte[]>();
			List<byte[]> KeyBags = new List<byte[]>();
			for (int i = 0; i < FCertificates.Count; i++)
			{
				TElX509Certificate Cert = FCertificates[i];
				byte[] Der = SBUtils.__Global.CloneArray(Cert.CertificateBinary, 0, Cert.CertificateSize);
				byte[] KeyID;
				using (SHA1 H = SHA1.Create())
					KeyID = H.ComputeHash(Der);
				bool HasKey = Cert.PrivateKeyExists;
				byte[] Attrs = HasKey ? LocalKeyIDAttributes(KeyID) : null;
				byte[] CertBag = SBASN1.__Global.WriteArraySequence(new byte[][] {
					SBASN1.__Global.WriteOID(__Global.SB_OID_CERT_TYPE_X509),
					SBASN1.__Global.WritePrimitive(0xA0, SBASN1.__Global.WriteOctetString(Der)) });
				CertBags.Add(Bag(__Global.SB_OID_CERT_BAG, CertBag, Attrs));
				if (HasKey)
				{
					byte[] Raw = null;
					int RawSize = -1;
					if (!Cert.SaveKeyToBuffer(ref Raw, ref RawSize))
						return __Global.SB_PKCS12_ERROR_INVALID_PRIVATE_KEY;
					byte[] PKI = SBASN1.__Global.WriteArraySequence(new byte[][] {
						SBASN1.__Global.WriteInteger(0), KeyAlgorithmIdentifier(Cert), SBASN1.__Global.WriteOctetString(Raw) });
					byte[] Salt = RandomNumberGenerator.GetBytes(8);
					byte[] Enc = Encrypt(KeyScheme, Password, Salt, PKI);
					byte[] EPKI = SBASN1.__Global.WriteArraySequence(new byte[][] { PbeAlgorithmIdentifier(KeyScheme, Salt), SBASN1.__Global.WriteOctetString(Enc) });
					KeyBags.Add(Bag(__Global.SB_OID_PKCS8_SHROUDED_KEY_BAG, EPKI, Attrs));
				}
			}
			List<byte[]> Infos = new List<byte[]>();
			byte[] CertSalt = RandomNumberGenerator.GetBytes(8);
			byte[] EncCerts = Encrypt(CertScheme, Password, CertSalt, SBASN1.__Global.WriteArraySequence(CertBags.ToArray()));
			Infos.Add(SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteOID(OID_ENCRYPTED_DATA),
				SBASN1.__Global.WritePrimitive(0xA0, SBASN1.__Global.WriteArraySequence(new byte[][] {
					SBASN1.__Global.WriteInteger(0),
					SBASN1.__Global.WriteArraySequence(new byte[][] {
						SBASN1.__Global.WriteOID(OID_DATA), PbeAlgorithmIdentifier(CertScheme, CertSalt), SBASN1.__Global.WritePrimitive(0x80, EncCerts) }) })) }));
			if (KeyBags.Count > 0)
				Infos.Add(DataContentInfo(SBASN1.__Global.WriteArraySequence(KeyBags.ToArray())));
			byte[] AuthSafe = SBASN1.__Global.WriteArraySequence(Infos.ToArray());
			byte[] MacSalt = RandomNumberGenerator.GetBytes(8);
			int Iter = Math.Max(FIterations, 1);
			byte[] MacKey = Pkcs12Kdf(HashAlgorithmName.SHA1, Password, MacSalt, Iter, __Global.SB_PKCS12_KEYDERIVATION_ID_MAC, 20);
			byte[] Mac;
			using (HMACSHA1 H = new HMACSHA1(MacKey))
				Mac = H.ComputeHash(AuthSafe);
			byte[] MacData = SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteArraySequence(new byte[][] {
					SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(OID_SHA1), SBASN1.__Global.WriteNULL() }),
					SBASN1.__Global.WriteOctetString(Mac) }),
				SBASN1.__Global.WriteOctetString(MacSalt), SBASN1.__Global.WriteInteger(Iter) });
			byte[] Pfx = SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteInteger(3), DataContentInfo(AuthSafe), MacData });
			if (Size < Pfx.Length)
			{
				Size = Pfx.Length;
				return __Global.SB_PKCS12_ERROR_BUFFER_TOO_SMALL;
			}
			if (Buffer == null || Buffer.Length < Pfx.Length)
				SBUtils.__Global.SetLength(ref Buffer, Pfx.Length);
			Array.Copy(Pfx, 0, Buffer, 0, Pfx.Length);
			Size = Pfx.Length;
			return 0;
		}

		private static byte[] DataContentInfo(byte[] Content)
		{
			return SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteOID(OID_DATA), SBASN1.__Global.WritePrimitive(0xA0, SBASN1.__Global.WriteOctetString(Content)) });
		}

		private static byte[] Bag(byte[] BagId, byte[] Value, byte[] Attributes)
		{
			if (Attributes == null)
				return SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(BagId), SBASN1.__Global.WritePrimitive(0xA0, Value) });
			return SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(BagId), SBASN1.__Global.WritePrimitive(0xA0, Value), Attributes });
		}

		private static byte[] LocalKeyIDAttributes(byte[] KeyID)
		{
			return SBASN1.__Global.WritePrimitive(0x31, SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteOID(__Global.SB_OID_LOCAL_KEY_ID),
				SBASN1.__Global.WritePrimitive(0x31, SBASN1.__Global.WriteOctetString(KeyID)) }));
		}

		private static byte[] PbeAlgorithmIdentifier(int Scheme, byte[] Salt)
		{
			byte[] OID = SBUtils.__Global.SBConcatArrays(OID_PKCS12_PBE, new byte[] { (byte)Scheme });
			return SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteOID(OID),
				SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOctetString(Salt), SBASN1.__Global.WriteInteger(2048) }) });
		}

		private static byte[] Encrypt(int Scheme, byte[] Password, byte[] Salt, byte[] Data)
		{
			int KeyLen;
			bool IsRC2;
			Pkcs12Scheme(Scheme, out KeyLen, out IsRC2);
			byte[] Key = Pkcs12Kdf(HashAlgorithmName.SHA1, Password, Salt, 2048, __Global.SB_PKCS12_KEYDERIVATION_ID_KEY, KeyLen);
			byte[] IV = Pkcs12Kdf(HashAlgorithmName.SHA1, Password, Salt, 2048, __Global.SB_PKCS12_KEYDERIVATION_ID_IV, 8);
			using (SymmetricAlgorithm C = Pkcs12Cipher(Key, IV, IsRC2))
				return C.CreateEncryptor().TransformFinalBlock(Data, 0, Data.Length);
		}

		/// <summary>
		/// The AlgorithmIdentifier of the certificate's subject public key, taken from its
		/// SubjectPublicKeyInfo; rsaEncryption when that cannot be read.
		/// </summary>
		private static byte[] KeyAlgorithmIdentifier(TElX509Certificate Cert)
		{
			TElASN1ConstrainedTag T = Parse(Cert.GetFullPublicKeyInfo());
			if (T != null)
			{
				try
				{
					TElASN1ConstrainedTag Spki = (TElASN1ConstrainedTag)T.GetField(0);
					if (Spki.Count == 2 && Spki.GetField(0).CheckType(0x30, true))
						return __Global.EncodeTagBytes(Spki.GetField(0));
				}
				finally
				{
					T.Free();
				}
			}
			return SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(OID_RSA_ENCRYPTION), SBASN1.__Global.WriteNULL() });
		}

		#endregion
	}

	public partial class __Global
	{
		/// <summary>
		/// A big-endian unsigned INTEGER content (up to 4 octets) as a number.
		/// </summary>
		internal static int BufToInt(byte[] Buffer)
		{
			int Result = 0;
			for (int i = 0; Buffer != null && i < Buffer.Length; i++)
				Result = (Result << 8) | Buffer[i];
			return Result;
		}

		internal static byte[] EncodeTagBytes(SBASN1Tree.TElASN1CustomTag Tag)
		{
			byte[] Buf = null;
			int Size = 0;
			Tag.SaveToBuffer(ref Buf, ref Size);
			SBUtils.__Global.SetLength(ref Buf, Size);
			Tag.SaveToBuffer(ref Buf, ref Size);
			SBUtils.__Global.SetLength(ref Buf, Size);
			return Buf;
		}
	}
}
