using System;
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Text;
using SBBaseClasses;

namespace SBPKCS5
{
	/// <summary>
	/// pv15 is PBES1 (PKCS #5 v1.5, DES or RC2 with MD2/MD5/SHA-1), pv20 is PBES2 (PBKDF2 with an
	/// HMAC and a CBC cipher).
	/// </summary>
	public enum TElPKCS5PBEVersion
	{
		pv15,
		pv20
	}

	/// <summary>
	/// Password-based encryption of PKCS #5. Built from an algorithm identifier it decrypts; built
	/// from algorithm numbers it encrypts with a fresh salt and IV and reports the identifier it
	/// used. Both Encrypt and Decrypt report the needed output size when the buffer is missing or
	/// too small.
	/// </summary>
	public partial class TElPKCS5PBE : TSBDisposableBase
	{
		const string OidPBES2 = "1.2.840.113549.1.5.13";
		const string OidPBKDF2 = "1.2.840.113549.1.5.12";
		static readonly string[] PBES1Oids = { "1.2.840.113549.1.5.1", "1.2.840.113549.1.5.3", "1.2.840.113549.1.5.4", "1.2.840.113549.1.5.6", "1.2.840.113549.1.5.10", "1.2.840.113549.1.5.11" };
		static readonly int[] PBES1Hash = { 28931, 28930, 28931, 28930, 28929, 28929 };
		static readonly int[] PBES1Cipher = { 28674, 28674, 28676, 28676, 28674, 28676 };

		protected internal int FAlgorithm;
		protected internal int FHashAlgorithm;
		protected internal TElPKCS5PBEVersion FVersion;
		protected internal byte[] FSalt;
		protected internal int FIterationCount;
		protected internal byte[] FIV;
		protected internal int FKeyLength;
		protected internal byte[] FEncryptionAlgorithmOID;
		protected internal byte[] FEncryptionAlgorithmParams;

		static string CipherOid(int Alg)
		{
			switch (Alg)
			{
				case 28674: return "1.3.14.3.2.7";
				case 28675: return "1.2.840.113549.3.7";
				case 28676: return "1.2.840.113549.3.2";
				case 28677: return "2.16.840.1.101.3.4.1.2";
				case 28678: return "2.16.840.1.101.3.4.1.22";
				case 28679: return "2.16.840.1.101.3.4.1.42";
				default: return null;
			}
		}

		static int CipherByOid(string Oid)
		{
			foreach (int a in new[] { 28674, 28675, 28676, 28677, 28678, 28679 })
				if (CipherOid(a) == Oid) return a;
			return 0;
		}

		static int KeyLength(int Alg)
		{
			switch (Alg)
			{
				case 28674: return 8;
				case 28675: return 24;
				case 28676: return 16;
				case 28677: return 16;
				case 28678: return 24;
				case 28679: return 32;
				default: return 0;
			}
		}

		static int BlockSize(int Alg)
		{
			return Alg >= 28677 && Alg <= 28679 ? 16 : 8;
		}

		static HashAlgorithmName PRFName(int Alg)
		{
			switch (Alg)
			{
				case 28929: case 29185: case 29441: return HashAlgorithmName.SHA1;
				case 28932: case 29187: case 29443: return HashAlgorithmName.SHA256;
				case 28933: case 29188: case 29444: return HashAlgorithmName.SHA384;
				case 28934: case 29189: case 29445: return HashAlgorithmName.SHA512;
				default: throw new EElPKCS5UnsupportedError(string.Format("Unsupported pseudorandom function: {0}", Alg));
			}
		}

		static string PRFOid(int Alg)
		{
			HashAlgorithmName n = PRFName(Alg);
			if (n == HashAlgorithmName.SHA1) return "1.2.840.113549.2.7";
			if (n == HashAlgorithmName.SHA256) return "1.2.840.113549.2.9";
			if (n == HashAlgorithmName.SHA384) return "1.2.840.113549.2.10";
			return "1.2.840.113549.2.11";
		}

		static int PRFByOid(string Oid)
		{
			switch (Oid)
			{
				case "1.2.840.113549.2.7": return 29185;
				case "1.2.840.113549.2.9": return 29187;
				case "1.2.840.113549.2.10": return 29188;
				case "1.2.840.113549.2.11": return 29189;
				default: throw new EElPKCS5UnsupportedError(string.Format("Unsupported pseudorandom function: {0}", Oid));
			}
		}

		static byte[] OidBytes(string Oid)
		{
			AsnWriter w = new AsnWriter(AsnEncodingRules.DER);
			w.WriteObjectIdentifier(Oid);
			byte[] tlv = w.Encode();
			byte[] r = new byte[tlv.Length - 2];
			Array.Copy(tlv, 2, r, 0, r.Length);
			return r;
		}

		static string OidString(byte[] Content)
		{
			if (Content == null || Content.Length == 0 || Content.Length > 127)
				return "";
			byte[] tlv = new byte[Content.Length + 2];
			tlv[0] = 6;
			tlv[1] = (byte)Content.Length;
			Array.Copy(Content, 0, tlv, 2, Content.Length);
			try
			{
				return new AsnReader(tlv, AsnEncodingRules.DER).ReadObjectIdentifier();
			}
			catch (AsnContentException)
			{
				return "";
			}
		}

		public static bool IsAlgorithmSupported(byte[] OID)
		{
			string oid = OidString(OID);
			return oid == OidPBES2 || Array.IndexOf(PBES1Oids, oid) >= 0;
		}

		/// <summary>
		/// Prepares encryption with the given cipher and digest (the PRF for PBES2).
		/// </summary>
		public TElPKCS5PBE(int Algorithm, int HashAlgorithm, bool UseNewFeatures) : base()
		{
			FAlgorithm = Algorithm;
			FHashAlgorithm = HashAlgorithm;
			FIterationCount = 2048;
			FSalt = RandomNumberGenerator.GetBytes(UseNewFeatures ? 16 : 8);
			FKeyLength = KeyLength(Algorithm);
			if (FKeyLength == 0)
				throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", Algorithm));
			if (UseNewFeatures)
			{
				FVersion = TElPKCS5PBEVersion.pv20;
				FIV = RandomNumberGenerator.GetBytes(BlockSize(Algorithm));
			}
			else
			{
				FVersion = TElPKCS5PBEVersion.pv15;
				int idx = -1;
				for (int i = 0; i < PBES1Oids.Length; i++)
					if (PBES1Cipher[i] == Algorithm && PBES1Hash[i] == HashAlgorithm)
						idx = i;
				if (idx < 0)
					throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", Algorithm));
				FKeyLength = 8;
			}
		}

		/// <summary>
		/// Reads a PBES1 or PBES2 algorithm identifier for decryption.
		/// </summary>
		public TElPKCS5PBE(byte[] OID, byte[] Params) : base()
		{
			string oid = OidString(OID);
			try
			{
				AsnReader p = new AsnReader(Params, AsnEncodingRules.BER).ReadSequence();
				int idx = Array.IndexOf(PBES1Oids, oid);
				if (idx >= 0)
				{
					FVersion = TElPKCS5PBEVersion.pv15;
					FSalt = p.ReadOctetString();
					FIterationCount = (int)p.ReadInteger();
					FAlgorithm = PBES1Cipher[idx];
					FHashAlgorithm = PBES1Hash[idx];
					FKeyLength = 8;
				}
				else if (oid == OidPBES2)
				{
					FVersion = TElPKCS5PBEVersion.pv20;
					AsnReader kdf = p.ReadSequence();
					if (kdf.ReadObjectIdentifier() != OidPBKDF2)
						throw new EElPKCS5UnsupportedError("Unsupported key derivation function");
					AsnReader kp = kdf.ReadSequence();
					FSalt = kp.ReadOctetString();
					FIterationCount = (int)kp.ReadInteger();
					FKeyLength = 0;
					FHashAlgorithm = 29185;
					if (kp.HasData && kp.PeekTag().HasSameClassAndValue(Asn1Tag.Integer))
						FKeyLength = (int)kp.ReadInteger();
					if (kp.HasData)
						FHashAlgorithm = PRFByOid(kp.ReadSequence().ReadObjectIdentifier());
					AsnReader enc = p.ReadSequence();
					FAlgorithm = CipherByOid(enc.ReadObjectIdentifier());
					if (FAlgorithm == 0)
						throw new EElPKCS5UnsupportedError("Unsupported algorithm");
					if (FAlgorithm == 28676)
					{
						AsnReader rc2 = enc.ReadSequence();
						if (rc2.PeekTag().HasSameClassAndValue(Asn1Tag.Integer))
							rc2.ReadInteger();
						FIV = rc2.ReadOctetString();
					}
					else
						FIV = enc.ReadOctetString();
					if (FKeyLength == 0)
						FKeyLength = KeyLength(FAlgorithm);
				}
				else
					throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", oid));
			}
			catch (AsnContentException)
			{
				throw new EElPKCS5InvalidParameterError("Invalid parameters");
			}
			FEncryptionAlgorithmOID = OID;
			FEncryptionAlgorithmParams = Params;
		}

		byte[] PBKDF1(byte[] Password, int Count)
		{
			byte[] d = new byte[Password.Length + FSalt.Length];
			Array.Copy(Password, d, Password.Length);
			Array.Copy(FSalt, 0, d, Password.Length, FSalt.Length);
			for (int i = 0; i < FIterationCount; i++)
			{
				if (FHashAlgorithm == 28930) d = MD5.HashData(d);
				else if (FHashAlgorithm == 28929) d = SHA1.HashData(d);
				else throw new EElPKCS5UnsupportedError(string.Format("Unsupported algorithm: {0}", FHashAlgorithm));
			}
			byte[] r = new byte[Count];
			Array.Copy(d, r, Count);
			return r;
		}

		/// <summary>
		/// PBKDF2 with the PRF set in PseudoRandomFunction, the salt and the iteration count.
		/// </summary>
		public byte[] DeriveKey(string Password, int Bits)
		{
			return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(Password ?? ""), FSalt ?? new byte[0], FIterationCount, PRFName(FHashAlgorithm), Bits / 8);
		}

		SymmetricAlgorithm CreateCipher(byte[] Key, byte[] IV)
		{
			SymmetricAlgorithm c;
			switch (FAlgorithm)
			{
				case 28674: c = DES.Create(); break;
				case 28675: c = TripleDES.Create(); break;
#pragma warning disable SYSLIB0022
				case 28676: c = RC2.Create(); break;
#pragma warning restore SYSLIB0022
				default: c = Aes.Create(); break;
			}
			c.Key = Key;
			if (c is RC2)
				((RC2)c).EffectiveKeySize = Key.Length * 8;
			c.IV = IV;
			c.Mode = CipherMode.CBC;
			c.Padding = PaddingMode.PKCS7;
			return c;
		}

		void Prepare(string Password, out byte[] Key, out byte[] IV)
		{
			byte[] pass = Encoding.UTF8.GetBytes(Password ?? "");
			if (FVersion == TElPKCS5PBEVersion.pv15)
			{
				byte[] dk = PBKDF1(pass, 16);
				Key = new byte[8];
				IV = new byte[8];
				Array.Copy(dk, 0, Key, 0, 8);
				Array.Copy(dk, 8, IV, 0, 8);
			}
			else
			{
				Key = Rfc2898DeriveBytes.Pbkdf2(pass, FSalt, FIterationCount, PRFName(FHashAlgorithm), FKeyLength);
				IV = FIV;
			}
		}

		static bool Fits(byte[] Output, int OutIndex, int OutSize, int Needed)
		{
			return Output != null && OutSize >= Needed && Output.Length >= OutIndex + Needed;
		}

		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, byte[] OutBuffer, int OutIndex, ref int OutSize, string Password)
		{
			int bs = BlockSize(FAlgorithm);
			int needed = (InSize / bs + 1) * bs;
			if (!Fits(OutBuffer, OutIndex, OutSize, needed))
			{
				OutSize = needed;
				return;
			}
			byte[] key, iv;
			Prepare(Password, out key, out iv);
			byte[] res;
			using (SymmetricAlgorithm c = CreateCipher(key, iv))
				res = c.EncryptCbc(new ReadOnlySpan<byte>(InBuffer, InIndex, InSize), iv, PaddingMode.PKCS7);
			Array.Copy(res, 0, OutBuffer, OutIndex, res.Length);
			OutSize = res.Length;
			if (FEncryptionAlgorithmOID == null)
				WriteAlgorithmIdentifier();
		}

		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, byte[] OutBuffer, int OutIndex, ref int OutSize, string Password)
		{
			if (!Fits(OutBuffer, OutIndex, OutSize, InSize))
			{
				OutSize = InSize;
				return;
			}
			byte[] key, iv;
			Prepare(Password, out key, out iv);
			byte[] res;
			try
			{
				using (SymmetricAlgorithm c = CreateCipher(key, iv))
					res = c.DecryptCbc(new ReadOnlySpan<byte>(InBuffer, InIndex, InSize), iv, PaddingMode.PKCS7);
			}
			catch (CryptographicException)
			{
				throw new EElPKCS5InvalidPasswordError("Invalid password");
			}
			Array.Copy(res, 0, OutBuffer, OutIndex, res.Length);
			OutSize = res.Length;
		}

		void WriteAlgorithmIdentifier()
		{
			AsnWriter w = new AsnWriter(AsnEncodingRules.DER);
			string oid;
			if (FVersion == TElPKCS5PBEVersion.pv15)
			{
				int idx = 0;
				for (int i = 0; i < PBES1Oids.Length; i++)
					if (PBES1Cipher[i] == FAlgorithm && PBES1Hash[i] == FHashAlgorithm)
						idx = i;
				oid = PBES1Oids[idx];
				using (w.PushSequence())
				{
					w.WriteOctetString(FSalt);
					w.WriteInteger(FIterationCount);
				}
			}
			else
			{
				oid = OidPBES2;
				using (w.PushSequence())
				{
					using (w.PushSequence())
					{
						w.WriteObjectIdentifier(OidPBKDF2);
						using (w.PushSequence())
						{
							w.WriteOctetString(FSalt);
							w.WriteInteger(FIterationCount);
							if (PRFName(FHashAlgorithm) != HashAlgorithmName.SHA1)
								using (w.PushSequence())
								{
									w.WriteObjectIdentifier(PRFOid(FHashAlgorithm));
									w.WriteNull();
								}
						}
					}
					using (w.PushSequence())
					{
						w.WriteObjectIdentifier(CipherOid(FAlgorithm));
						if (FAlgorithm == 28676)
							using (w.PushSequence())
							{
								w.WriteInteger(58);
								w.WriteOctetString(FIV);
							}
						else
							w.WriteOctetString(FIV);
					}
				}
			}
			FEncryptionAlgorithmOID = OidBytes(oid);
			FEncryptionAlgorithmParams = w.Encode();
		}

		public int Algorithm
		{
			get { return FAlgorithm; }
		}

		public TElPKCS5PBEVersion Version
		{
			get { return FVersion; }
		}

		public byte[] Salt
		{
			get { return FSalt; }
			set { FSalt = value; FEncryptionAlgorithmOID = null; }
		}

		public int IterationCount
		{
			get { return FIterationCount; }
			set { FIterationCount = value; FEncryptionAlgorithmOID = null; }
		}

		public int PseudoRandomFunction
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; FEncryptionAlgorithmOID = null; }
		}

		public byte[] EncryptionAlgorithmOID
		{
			get
			{
				if (FEncryptionAlgorithmOID == null)
					WriteAlgorithmIdentifier();
				return FEncryptionAlgorithmOID;
			}
		}

		public byte[] EncryptionAlgorithmParams
		{
			get
			{
				if (FEncryptionAlgorithmOID == null)
					WriteAlgorithmIdentifier();
				return FEncryptionAlgorithmParams;
			}
		}
	}
}
