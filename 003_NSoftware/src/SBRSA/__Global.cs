using System;
using System.Formats.Asn1;
using System.Numerics;
using System.Security.Cryptography;
using SBTypes;

namespace SBRSA
{
	/// <summary>
	/// RSA primitives over big-endian unsigned integers: PKCS#1 key blobs, PKCS#1 v1.5, OAEP and PSS.
	/// Every function that writes a buffer takes its capacity in the size argument; when that is too
	/// small it puts the needed size there and returns false (the callers' size-query pass).
	/// </summary>
	public partial class __Global
	{
		static BigInteger ToInt(byte[] Buffer, int Index, int Size)
		{
			if (Buffer == null || Size <= 0)
				return BigInteger.Zero;
			return new BigInteger(new ReadOnlySpan<byte>(Buffer, Index, Size), true, true);
		}

		static BigInteger ToInt(byte[] Buffer)
		{
			return ToInt(Buffer, 0, Buffer != null ? Buffer.Length : 0);
		}

		static byte[] FromInt(BigInteger Value)
		{
			if (Value.IsZero)
				return new byte[] { 0 };
			return Value.ToByteArray(true, true);
		}

		static byte[] FromInt(BigInteger Value, int Length)
		{
			byte[] b = Value.ToByteArray(true, true);
			if (b.Length == Length)
				return b;
			byte[] r = new byte[Length];
			if (b.Length > Length)
				Array.Copy(b, b.Length - Length, r, 0, Length);
			else
				Array.Copy(b, 0, r, Length - b.Length, b.Length);
			return r;
		}

		static bool Put(byte[] Source, ref byte[] Dest, ref int Size)
		{
			return Put(Source, ref Dest, 0, ref Size);
		}

		static bool Put(byte[] Source, ref byte[] Dest, int Index, ref int Size)
		{
			if (Dest == null || Size < Source.Length || Dest.Length < Index + Source.Length)
			{
				Size = Source.Length;
				return false;
			}
			Array.Copy(Source, 0, Dest, Index, Source.Length);
			Size = Source.Length;
			return true;
		}

		static int ModulusLength(BigInteger M)
		{
			return (int)((M.GetBitLength() + 7) / 8);
		}

		static byte[][] ParsePrivateKey(byte[] Blob)
		{
			try
			{
				AsnReader reader = new AsnReader(Blob, AsnEncodingRules.BER);
				AsnReader seq = reader.ReadSequence();
				seq.ReadInteger();
				byte[][] result = new byte[8][];
				for (int i = 0; i < 8; i++)
					result[i] = FromInt(seq.ReadInteger());
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Checks a PKCS#1 RSAPrivateKey blob for consistency: n = p*q, d*e = 1 modulo p-1 and q-1,
		/// the CRT exponents and coefficient match, and a test value survives a round trip.
		/// </summary>
		public static bool IsValidKey(byte[] Blob)
		{
			byte[][] parts = ParsePrivateKey(Blob);
			if (parts == null)
				return false;
			BigInteger n = ToInt(parts[0]), e = ToInt(parts[1]), d = ToInt(parts[2]), p = ToInt(parts[3]), q = ToInt(parts[4]);
			BigInteger dp = ToInt(parts[5]), dq = ToInt(parts[6]), u = ToInt(parts[7]);
			if (n.Sign <= 0 || e <= 1 || d <= 1 || p <= 1 || q <= 1 || p * q != n)
				return false;
			if ((d * e) % (p - 1) != 1 || (d * e) % (q - 1) != 1)
				return false;
			if (dp != d % (p - 1) || dq != d % (q - 1) || (u * q) % p != 1)
				return false;
			BigInteger m = new BigInteger(0x1234567) % n;
			return BigInteger.ModPow(BigInteger.ModPow(m, e, n), d, n) == m;
		}

		static byte[] WriteIntegers(params byte[][] Values)
		{
			AsnWriter w = new AsnWriter(AsnEncodingRules.DER);
			using (w.PushSequence())
			{
				foreach (byte[] v in Values)
					w.WriteInteger(ToInt(v));
			}
			return w.Encode();
		}

		static bool DecodeKey(byte[] Blob, out BigInteger M, out BigInteger D)
		{
			byte[][] parts = ParsePrivateKey(Blob);
			M = BigInteger.Zero;
			D = BigInteger.Zero;
			if (parts == null)
				return false;
			M = ToInt(parts[0]);
			D = ToInt(parts[2]);
			return !M.IsZero && !D.IsZero;
		}

		public static bool ExternalGenerationSupported()
		{
			return false;
		}

		public static bool ExternalGenerate(int Bits, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize,
			ref byte[] PrivateExponent, ref int PrivateExponentSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, TSBProgressFunc ProgressFunc, object Data)
		{
			return Generate(Bits, ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize, ref PrivateKeyBlob, ref PrivateKeyBlobSize, ProgressFunc, Data);
		}

		/// <summary>
		/// Generates a key pair (public exponent 65537) and returns the modulus, both exponents and
		/// the PKCS#1 RSAPrivateKey blob. With sizes too small for a key of Bits bits it only
		/// reports sizes large enough for any such key.
		/// </summary>
		public static bool Generate(int Bits, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize,
			ref byte[] PrivateExponent, ref int PrivateExponentSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, TSBProgressFunc ProgressFunc, object Data)
		{
			int k = (Bits + 7) / 8;
			int blobMax = k * 5 + 128;
			if (PublicModulusSize < k || PublicExponentSize < 4 || PrivateExponentSize < k || PrivateKeyBlobSize < blobMax
				|| PublicModulus == null || PublicExponent == null || PrivateExponent == null || PrivateKeyBlob == null)
			{
				PublicModulusSize = k;
				PublicExponentSize = 4;
				PrivateExponentSize = k;
				PrivateKeyBlobSize = blobMax;
				return false;
			}
			byte[] blob;
			RSAParameters p;
			try
			{
				using (RSA rsa = RSA.Create(Bits))
				{
					p = rsa.ExportParameters(true);
					blob = rsa.ExportRSAPrivateKey();
				}
			}
			catch (CryptographicException)
			{
				return false;
			}
			byte[] m = FromInt(ToInt(p.Modulus)), e = FromInt(ToInt(p.Exponent)), d = FromInt(ToInt(p.D));
			return Put(m, ref PublicModulus, ref PublicModulusSize) & Put(e, ref PublicExponent, ref PublicExponentSize)
				& Put(d, ref PrivateExponent, ref PrivateExponentSize) & Put(blob, ref PrivateKeyBlob, ref PrivateKeyBlobSize);
		}

		public static bool DecodePrivateKey(byte[] Blob, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize,
			ref byte[] PrivateExponent, ref int PrivateExponentSize)
		{
			byte[][] parts = ParsePrivateKey(Blob);
			if (parts == null)
			{
				PublicModulusSize = 0;
				PublicExponentSize = 0;
				PrivateExponentSize = 0;
				return false;
			}
			return Put(parts[0], ref PublicModulus, ref PublicModulusSize) & Put(parts[1], ref PublicExponent, ref PublicExponentSize)
				& Put(parts[2], ref PrivateExponent, ref PrivateExponentSize);
		}

		public static bool DecodePrivateKey(byte[] Blob, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize,
			ref byte[] PrivateExponent, ref int PrivateExponentSize, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize,
			ref byte[] E1, ref int E1Size, ref byte[] E2, ref int E2Size, ref byte[] U, ref int USize)
		{
			byte[][] parts = ParsePrivateKey(Blob);
			if (parts == null)
				return false;
			return Put(parts[0], ref PublicModulus, ref PublicModulusSize) & Put(parts[1], ref PublicExponent, ref PublicExponentSize)
				& Put(parts[2], ref PrivateExponent, ref PrivateExponentSize) & Put(parts[3], ref P, ref PSize) & Put(parts[4], ref Q, ref QSize)
				& Put(parts[5], ref E1, ref E1Size) & Put(parts[6], ref E2, ref E2Size) & Put(parts[7], ref U, ref USize);
		}

		public static bool EncodePrivateKey(byte[] PublicModulus, byte[] PublicExponent, byte[] PrivateExponent, byte[] P, byte[] Q, byte[] E1, byte[] E2, byte[] U,
			ref byte[] OutBuffer, ref int OutSize)
		{
			byte[] blob = WriteIntegers(new byte[] { 0 }, PublicModulus, PublicExponent, PrivateExponent, P, Q, E1, E2, U);
			return Put(blob, ref OutBuffer, ref OutSize);
		}

		/// <summary>
		/// Computes D mod (P-1) and D mod.
		/// </summary>
		public static void GenerateFactors(byte[] P, byte[] Q, byte[] PrivateExponent, ref byte[] Exp1, ref byte[] Exp2)
		{
			BigInteger d = ToInt(PrivateExponent);
			Exp1 = FromInt(d % (ToInt(P) - 1));
			Exp2 = FromInt(d % (ToInt(Q) - 1));
		}

		/// <summary>
		/// Raw encodes RSAPublicKey (SEQUENCE of modulus and exponent); otherwise the key is
		/// wrapped in a SubjectPublicKeyInfo with the given algorithm OID and NULL parameters.
		/// </summary>
		public static bool EncodePublicKey(byte[] PublicModulus, byte[] PublicExponent, byte[] AlgID, ref byte[] OutBuffer, ref int OutSize, bool InnerValuesOnly)
		{
			byte[] inner = WriteIntegers(PublicModulus, PublicExponent);
			byte[] result = inner;
			if (!InnerValuesOnly)
			{
				AsnWriter w = new AsnWriter(AsnEncodingRules.DER);
				using (w.PushSequence())
				{
					using (w.PushSequence())
					{
						byte[] oid = new byte[AlgID.Length + 2];
						oid[0] = 0x06;
						oid[1] = (byte)AlgID.Length;
						Array.Copy(AlgID, 0, oid, 2, AlgID.Length);
						w.WriteEncodedValue(oid);
						w.WriteNull();
					}
					w.WriteBitString(inner);
				}
				result = w.Encode();
			}
			return Put(result, ref OutBuffer, ref OutSize);
		}

		public static bool DecodePublicKey(byte[] Buffer, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize,
			ref byte[] AlgID, bool InnerValuesOnly)
		{
			byte[] m, e;
			try
			{
				AsnReader reader = new AsnReader(Buffer, AsnEncodingRules.BER);
				AsnReader seq = reader.ReadSequence();
				if (!InnerValuesOnly)
				{
					AsnReader alg = seq.ReadSequence();
					byte[] oid = alg.ReadEncodedValue().ToArray();
					AlgID = Slice(oid, 2, oid.Length - 2);
					int unused;
					byte[] inner = seq.ReadBitString(out unused);
					seq = new AsnReader(inner, AsnEncodingRules.BER).ReadSequence();
				}
				m = FromInt(seq.ReadInteger());
				e = FromInt(seq.ReadInteger());
			}
			catch (Exception)
			{
				PublicModulusSize = 0;
				PublicExponentSize = 0;
				return false;
			}
			return Put(m, ref PublicModulus, ref PublicModulusSize) & Put(e, ref PublicExponent, ref PublicExponentSize);
		}

		static byte[] Pad(byte[] Data, int Index, int Size, int K, byte BlockType)
		{
			if (Size > K - 11)
				return null;
			byte[] em = new byte[K];
			em[1] = BlockType;
			int psLen = K - 3 - Size;
			if (BlockType == 1)
			{
				for (int i = 0; i < psLen; i++) em[2 + i] = 0xFF;
			}
			else
			{
				byte[] one = new byte[1];
				for (int i = 0; i < psLen; i++)
				{
					do { RandomNumberGenerator.Fill(one); } while (one[0] == 0);
					em[2 + i] = one[0];
				}
			}
			Array.Copy(Data, Index, em, 3 + psLen, Size);
			return em;
		}

		static byte[] Unpad(byte[] Em, byte BlockType)
		{
			if (Em.Length < 11 || Em[0] != 0 || Em[1] != BlockType)
				return null;
			int i = 2;
			while (i < Em.Length && Em[i] != 0)
			{
				if (BlockType == 1 && Em[i] != 0xFF)
					return null;
				i++;
			}
			if (i >= Em.Length || i < 10)
				return null;
			byte[] r = new byte[Em.Length - i - 1];
			Array.Copy(Em, i + 1, r, 0, r.Length);
			return r;
		}

		/// <summary>
		/// PKCS#1 v1.5 signature of Hash (already in DigestInfo form where one is wanted).
		/// </summary>
		public static bool Sign(byte[] Hash, byte[] PrivateKeyBlob, ref byte[] Signature, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			BigInteger m, d;
			if (!DecodeKey(PrivateKeyBlob, out m, out d))
				return false;
			int k = ModulusLength(m);
			if (Signature == null || SignatureSize < k)
			{
				SignatureSize = k;
				return false;
			}
			byte[] em = Pad(Hash, 0, Hash != null ? Hash.Length : 0, k, 1);
			if (em == null)
				return false;
			byte[] s = FromInt(BigInteger.ModPow(ToInt(em), d, m), k);
			return Put(s, ref Signature, ref SignatureSize);
		}

		public static bool ValidateSignature(byte[] Hash, byte[] PrivateKeyBlob, byte[] Signature)
		{
			byte[][] parts = ParsePrivateKey(PrivateKeyBlob);
			if (parts == null)
				return false;
			byte[] h = null;
			int sz = Signature != null ? Signature.Length : 0;
			h = new byte[sz];
			if (!Decrypt(Signature, parts[0], parts[1], ref h, ref sz, null))
				return false;
			Array.Resize(ref h, sz);
			return Hash != null && h.AsSpan().SequenceEqual(Hash);
		}

		/// <summary>
		/// Public-key operation on a PKCS#1 v1.5 signature; gives back the signed data.
		/// </summary>
		public static bool Decrypt(byte[] Signature, byte[] PublicModulus, byte[] PublicExponent, ref byte[] OutBuffer, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			BigInteger m = ToInt(PublicModulus);
			int k = ModulusLength(m);
			if (m.IsZero || Signature == null)
				return false;
			if (OutBuffer == null || OutSize < k - 11)
			{
				OutSize = k - 11;
				return false;
			}
			BigInteger s = ToInt(Signature);
			if (s >= m)
				return false;
			byte[] data = Unpad(FromInt(BigInteger.ModPow(s, ToInt(PublicExponent), m), k), 1);
			if (data == null)
				return false;
			return Put(data, ref OutBuffer, ref OutSize);
		}

		/// <summary>
		/// Recovers the data signed in a PKCS#1 v1.5 signature, or an empty array.
		/// </summary>
		public static byte[] ExtractSignedData(byte[] PublicModulus, byte[] PublicExponent, byte[] Signature)
		{
			int sz = Signature != null ? Signature.Length : 0;
			byte[] r = new byte[sz];
			if (!Decrypt(Signature, PublicModulus, PublicExponent, ref r, ref sz, null))
				return new byte[0];
			Array.Resize(ref r, sz);
			return r;
		}

		public static bool Encrypt(byte[] InBuffer, byte[] PublicModulus, byte[] PublicExponent, ref byte[] OutBuffer, ref int OutSize)
		{
			BigInteger m = ToInt(PublicModulus);
			int k = ModulusLength(m);
			if (m.IsZero)
				return false;
			if (OutBuffer == null || OutSize < k)
			{
				OutSize = k;
				return false;
			}
			byte[] em = Pad(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0, k, 2);
			if (em == null)
				return false;
			return Put(FromInt(BigInteger.ModPow(ToInt(em), ToInt(PublicExponent), m), k), ref OutBuffer, ref OutSize);
		}

		/// <summary>
		/// PKCS#1 v1.5 decryption with the private key blob.
		/// </summary>
		public static bool Decrypt(byte[] InBuffer, byte[] PrivateKeyBlob, ref byte[] OutBuffer, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			BigInteger m, d;
			if (!DecodeKey(PrivateKeyBlob, out m, out d))
				return false;
			int k = ModulusLength(m);
			if (OutBuffer == null || OutSize < k - 11)
			{
				OutSize = k - 11;
				return false;
			}
			BigInteger c = ToInt(InBuffer);
			if (c >= m)
				return false;
			byte[] data = Unpad(FromInt(BigInteger.ModPow(c, d, m), k), 2);
			if (data == null)
				return false;
			return Put(data, ref OutBuffer, ref OutSize);
		}

		static HashAlgorithmName HashName(int HashAlgorithm)
		{
			switch (HashAlgorithm)
			{
				case 28929: return HashAlgorithmName.SHA1;
				case 28930: return HashAlgorithmName.MD5;
				case 28932: return HashAlgorithmName.SHA256;
				case 28933: return HashAlgorithmName.SHA384;
				case 28934: return HashAlgorithmName.SHA512;
				default: throw new CryptographicException("Unsupported hash algorithm");
			}
		}

		static byte[] Digest(HashAlgorithmName Name, byte[] Data)
		{
			using (IncrementalHash h = IncrementalHash.CreateHash(Name))
			{
				h.AppendData(Data);
				return h.GetHashAndReset();
			}
		}

		static byte[] MGF1(HashAlgorithmName Name, byte[] Seed, int Length)
		{
			byte[] mask = new byte[Length];
			int pos = 0;
			for (uint counter = 0; pos < Length; counter++)
			{
				byte[] input = new byte[Seed.Length + 4];
				Array.Copy(Seed, input, Seed.Length);
				input[Seed.Length] = (byte)(counter >> 24);
				input[Seed.Length + 1] = (byte)(counter >> 16);
				input[Seed.Length + 2] = (byte)(counter >> 8);
				input[Seed.Length + 3] = (byte)counter;
				byte[] h = Digest(Name, input);
				int n = Math.Min(h.Length, Length - pos);
				Array.Copy(h, 0, mask, pos, n);
				pos += n;
			}
			return mask;
		}

		static byte[] Slice(byte[] Buffer, int Index, int Size)
		{
			byte[] r = new byte[Size > 0 ? Size : 0];
			if (Size > 0)
				Array.Copy(Buffer, Index, r, 0, Size);
			return r;
		}

		public static bool EncryptOAEP(byte[] InBuffer, int InIndex, int InSize, byte[] PublicModulus, int PublicModulusIndex, int PublicModulusSize,
			byte[] PublicExponent, int PublicExponentIndex, int PublicExponentSize, byte[] Salt, int SaltIndex, int SaltSize, int HashAlgorithm,
			byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			BigInteger m = ToInt(PublicModulus, PublicModulusIndex, PublicModulusSize);
			int k = ModulusLength(m);
			if (OutBuffer == null || OutSize < k)
			{
				OutSize = k;
				return false;
			}
			HashAlgorithmName name = HashName(HashAlgorithm);
			byte[] lHash = Digest(name, Slice(Salt, SaltIndex, SaltSize));
			int hLen = lHash.Length;
			if (InSize > k - 2 * hLen - 2)
				return false;
			byte[] db = new byte[k - hLen - 1];
			Array.Copy(lHash, db, hLen);
			db[db.Length - InSize - 1] = 1;
			Array.Copy(InBuffer, InIndex, db, db.Length - InSize, InSize);
			byte[] seed = RandomNumberGenerator.GetBytes(hLen);
			byte[] dbMask = MGF1(name, seed, db.Length);
			for (int i = 0; i < db.Length; i++) db[i] ^= dbMask[i];
			byte[] seedMask = MGF1(name, db, hLen);
			for (int i = 0; i < hLen; i++) seed[i] ^= seedMask[i];
			byte[] em = new byte[k];
			Array.Copy(seed, 0, em, 1, hLen);
			Array.Copy(db, 0, em, 1 + hLen, db.Length);
			byte[] c = FromInt(BigInteger.ModPow(ToInt(em), ToInt(PublicExponent, PublicExponentIndex, PublicExponentSize), m), k);
			return Put(c, ref OutBuffer, OutIndex, ref OutSize);
		}

		public static bool DecryptOAEP(byte[] InBuffer, int InIndex, int InSize, byte[] PrivateKeyBlob, int PrivateKeyBlobIndex, int PrivateKeyBlobSize,
			byte[] Salt, int SaltIndex, int SaltSize, int HashAlgorithm, ref byte[] OutBuffer, int OutIndex, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			BigInteger m, d;
			if (!DecodeKey(Slice(PrivateKeyBlob, PrivateKeyBlobIndex, PrivateKeyBlobSize), out m, out d))
				return false;
			int k = ModulusLength(m);
			if (OutBuffer == null || OutSize < k)
			{
				OutSize = k;
				return false;
			}
			HashAlgorithmName name = HashName(HashAlgorithm);
			byte[] lHash = Digest(name, Slice(Salt, SaltIndex, SaltSize));
			int hLen = lHash.Length;
			BigInteger c = ToInt(InBuffer, InIndex, InSize);
			if (c >= m || k < 2 * hLen + 2)
				return false;
			byte[] em = FromInt(BigInteger.ModPow(c, d, m), k);
			byte[] seed = Slice(em, 1, hLen);
			byte[] db = Slice(em, 1 + hLen, k - hLen - 1);
			byte[] seedMask = MGF1(name, db, hLen);
			for (int i = 0; i < hLen; i++) seed[i] ^= seedMask[i];
			byte[] dbMask = MGF1(name, seed, db.Length);
			for (int i = 0; i < db.Length; i++) db[i] ^= dbMask[i];
			if (em[0] != 0 || !db.AsSpan(0, hLen).SequenceEqual(lHash))
				return false;
			int p = hLen;
			while (p < db.Length && db[p] == 0) p++;
			if (p >= db.Length || db[p] != 1)
				return false;
			return Put(Slice(db, p + 1, db.Length - p - 1), ref OutBuffer, OutIndex, ref OutSize);
		}

		/// <summary>
		/// RSASSA-PSS signature (MGF1 with the same hash, trailer 0xBC) of an already computed hash.
		/// </summary>
		public static bool SignPSS(byte[] HashValue, int HashIndex, int HashSize, int HashAlgorithm, int SaltSize, byte[] PrivateKeyBlob, int PrivateKeyBlobIndex,
			int PrivateKeyBlobSize, ref byte[] Signature, int SignatureIndex, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			BigInteger m, d;
			if (!DecodeKey(Slice(PrivateKeyBlob, PrivateKeyBlobIndex, PrivateKeyBlobSize), out m, out d))
				return false;
			int k = ModulusLength(m);
			if (Signature == null || SignatureSize < k)
			{
				SignatureSize = k;
				return false;
			}
			HashAlgorithmName name = HashName(HashAlgorithm);
			int modBits = (int)m.GetBitLength();
			int emLen = (modBits - 1 + 7) / 8;
			byte[] mHash = Slice(HashValue, HashIndex, HashSize);
			int hLen = mHash.Length;
			if (emLen < hLen + SaltSize + 2)
				return false;
			byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
			byte[] mPrime = new byte[8 + hLen + SaltSize];
			Array.Copy(mHash, 0, mPrime, 8, hLen);
			Array.Copy(salt, 0, mPrime, 8 + hLen, SaltSize);
			byte[] h = Digest(name, mPrime);
			byte[] db = new byte[emLen - h.Length - 1];
			db[db.Length - SaltSize - 1] = 1;
			Array.Copy(salt, 0, db, db.Length - SaltSize, SaltSize);
			byte[] mask = MGF1(name, h, db.Length);
			for (int i = 0; i < db.Length; i++) db[i] ^= mask[i];
			db[0] &= (byte)(0xFF >> (8 * emLen - (modBits - 1)));
			byte[] em = new byte[emLen];
			Array.Copy(db, em, db.Length);
			Array.Copy(h, 0, em, db.Length, h.Length);
			em[emLen - 1] = 0xBC;
			byte[] s = FromInt(BigInteger.ModPow(ToInt(em), d, m), k);
			return Put(s, ref Signature, SignatureIndex, ref SignatureSize);
		}

		public static bool VerifyPSS(byte[] HashValue, int HashIndex, int HashSize, int HashAlgorithm, int SaltSize, byte[] PublicModulus, int PublicModulusIndex,
			int PublicModulusSize, byte[] PublicExponent, int PublicExponentIndex, int PublicExponentSize, byte[] Signature, int SignatureIndex, int SignatureSize)
		{
			BigInteger m = ToInt(PublicModulus, PublicModulusIndex, PublicModulusSize);
			if (m.IsZero)
				return false;
			HashAlgorithmName name = HashName(HashAlgorithm);
			int modBits = (int)m.GetBitLength();
			int emLen = (modBits - 1 + 7) / 8;
			BigInteger s = ToInt(Signature, SignatureIndex, SignatureSize);
			if (s >= m)
				return false;
			byte[] em = FromInt(BigInteger.ModPow(s, ToInt(PublicExponent, PublicExponentIndex, PublicExponentSize), m), emLen);
			byte[] mHash = Slice(HashValue, HashIndex, HashSize);
			int hLen = mHash.Length;
			if (emLen < hLen + SaltSize + 2 || em[emLen - 1] != 0xBC)
				return false;
			byte[] db = Slice(em, 0, emLen - hLen - 1);
			byte[] h = Slice(em, emLen - hLen - 1, hLen);
			byte[] mask = MGF1(name, h, db.Length);
			for (int i = 0; i < db.Length; i++) db[i] ^= mask[i];
			db[0] &= (byte)(0xFF >> (8 * emLen - (modBits - 1)));
			int ps = db.Length - SaltSize - 1;
			for (int i = 0; i < ps; i++)
				if (db[i] != 0)
					return false;
			if (db[ps] != 1)
				return false;
			byte[] mPrime = new byte[8 + hLen + SaltSize];
			Array.Copy(mHash, 0, mPrime, 8, hLen);
			Array.Copy(db, ps + 1, mPrime, 8 + hLen, SaltSize);
			return Digest(name, mPrime).AsSpan().SequenceEqual(h);
		}
	}
}
