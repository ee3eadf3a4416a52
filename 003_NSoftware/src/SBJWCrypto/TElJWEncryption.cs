using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using SBJSON;

namespace SBJWCrypto
{
	/// <summary>
	/// JSON Web Encryption (RFC 7516) with the algorithms of RFC 7518: content encryption
	/// AxxxCBC-HSyyy and AxxxGCM; key management dir, RSA1_5, RSA-OAEP(-256), AxxxKW,
	/// ECDH-ES(+AxxxKW), AxxxGCMKW and PBES2-HSyyy+AxxxKW; "zip":"DEF" compression. The primitives
	/// are those of System.Security.Cryptography. Compact and flattened JSON serializations are
	/// written; compact and general or flattened JSON are read.
	/// </summary>
	public class TElJWEncryption : TElJWCryptoBase
	{
		protected internal TSBJWEncAlgorithm FEncAlgorithm;
		protected internal TSBJWKeyAlgorithm FKeyAlgorithm;
		protected internal TSBJWCompression FCompression;
		protected internal byte[] FAddAuthData;
		protected internal TSBJWDecryptionResult[] FResults;
		protected internal int FPBES2Count = 4096;

		public TElJWEncryption() : base()
		{
			FEncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
			FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
			FCompression = TSBJWCompression.jwcNone;
			FAddAuthData = SBUtils.__Global.EmptyArray();
			FResults = new TSBJWDecryptionResult[0];
		}

		static byte[] B64U(string S)
		{
			return SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(S));
		}

		static string ToB64U(byte[] V)
		{
			return __Global.Base64UrlEncodeBytes(V);
		}

		static byte[] Ascii(string S)
		{
			return System.Text.Encoding.ASCII.GetBytes(S);
		}

		/// <summary>
		/// The key algorithm to use with Key: the KeyAlgorithm property, else "alg" of the
		/// protected header, else the key's own "alg", else the usual one of its type.
		/// </summary>
		TSBJWKeyAlgorithm ChooseKeyAlgorithm(TElJWKey Key)
		{
			TSBJWKeyAlgorithm alg = FKeyAlgorithm;
			if (alg == TSBJWKeyAlgorithm.jwkalUnknown)
				alg = __Global.ParseKeyAlgorithm(GetStringValueFromHeaders(FProtectedHeader, null, null, false, "alg", ""));
			if (alg == TSBJWKeyAlgorithm.jwkalUnknown && Key != null)
				alg = __Global.ParseKeyAlgorithm(Key.Algorithm);
			if (alg == TSBJWKeyAlgorithm.jwkalUnknown && Key != null)
			{
				switch (Key.KeyType)
				{
					case TSBJWKeyType.jwkRSA: alg = TSBJWKeyAlgorithm.jwkalRSA_OAEP; break;
					case TSBJWKeyType.jwkEllipticCurve: alg = TSBJWKeyAlgorithm.jwkalECDH_ES; break;
					case TSBJWKeyType.jwkOctetSequence: alg = TSBJWKeyAlgorithm.jwkalDirect; break;
				}
			}
			if (alg == TSBJWKeyAlgorithm.jwkalUnknown)
				throw new EElJWCryptoError(__Global.SUnknownKeyAlgorithm);
			return alg;
		}

		static int KwKeySize(TSBJWKeyAlgorithm Alg)
		{
			switch (Alg)
			{
				case TSBJWKeyAlgorithm.jwkalA128KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW:
				case TSBJWKeyAlgorithm.jwkalA128GCMKW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW:
					return 16;
				case TSBJWKeyAlgorithm.jwkalA192KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW:
				case TSBJWKeyAlgorithm.jwkalA192GCMKW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW:
					return 24;
				case TSBJWKeyAlgorithm.jwkalA256KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW:
				case TSBJWKeyAlgorithm.jwkalA256GCMKW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW:
					return 32;
			}
			return 0;
		}

		// ---- AES key wrap (RFC 3394, default IV A6A6A6A6A6A6A6A6) ----

		protected internal static byte[] AesKeyWrap(byte[] Kek, byte[] Data)
		{
			if (Data.Length % 8 != 0 || Data.Length < 16)
				throw new EElJWCryptoError(__Global.SInvalidKeyInformation);
			int n = Data.Length / 8;
			byte[] a = { 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6 };
			byte[] r = (byte[])Data.Clone();
			byte[] b = new byte[16];
			using (Aes aes = Aes.Create())
			{
				aes.Key = Kek;
				for (int j = 0; j <= 5; j++)
					for (int i = 1; i <= n; i++)
					{
						Buffer.BlockCopy(a, 0, b, 0, 8);
						Buffer.BlockCopy(r, (i - 1) * 8, b, 8, 8);
						byte[] e = aes.EncryptEcb(b, PaddingMode.None);
						ulong t = (ulong)(n * j + i);
						for (int k = 0; k < 8; k++)
							a[k] = (byte)(e[k] ^ (byte)(t >> (56 - 8 * k)));
						Buffer.BlockCopy(e, 8, r, (i - 1) * 8, 8);
					}
			}
			byte[] result = new byte[Data.Length + 8];
			Buffer.BlockCopy(a, 0, result, 0, 8);
			Buffer.BlockCopy(r, 0, result, 8, r.Length);
			return result;
		}

		protected internal static byte[] AesKeyUnwrap(byte[] Kek, byte[] Data)
		{
			if (Data.Length % 8 != 0 || Data.Length < 24)
				throw new EElJWCryptoError(__Global.SInvalidKeyInformation);
			int n = Data.Length / 8 - 1;
			byte[] a = new byte[8];
			Buffer.BlockCopy(Data, 0, a, 0, 8);
			byte[] r = new byte[n * 8];
			Buffer.BlockCopy(Data, 8, r, 0, r.Length);
			byte[] b = new byte[16];
			using (Aes aes = Aes.Create())
			{
				aes.Key = Kek;
				for (int j = 5; j >= 0; j--)
					for (int i = n; i >= 1; i--)
					{
						ulong t = (ulong)(n * j + i);
						for (int k = 0; k < 8; k++)
							b[k] = (byte)(a[k] ^ (byte)(t >> (56 - 8 * k)));
						Buffer.BlockCopy(r, (i - 1) * 8, b, 8, 8);
						byte[] d = aes.DecryptEcb(b, PaddingMode.None);
						Buffer.BlockCopy(d, 0, a, 0, 8);
						Buffer.BlockCopy(d, 8, r, (i - 1) * 8, 8);
					}
			}
			for (int k = 0; k < 8; k++)
				if (a[k] != 0xA6)
					throw new EElJWCryptoError(__Global.SInvalidKeyInformation);
			return r;
		}

		// ---- keys of the JWK in .NET form ----

		static RSA ToRSA(TElJWKey Key, bool Private)
		{
			RSAParameters p = new RSAParameters();
			byte[] n = TrimZeros(Key.FN);
			p.Modulus = n;
			p.Exponent = TrimZeros(Key.FE);
			if (Private)
			{
				if (Key.FD == null || Key.FD.Length == 0)
					throw new EElJWCryptoError(__Global.SIncompleteKeyInformation);
				int half = (n.Length + 1) / 2;
				p.D = Pad(Key.FD, n.Length);
				p.P = Pad(Key.FP, half);
				p.Q = Pad(Key.FQ, half);
				p.DP = Pad(Key.FDP, half);
				p.DQ = Pad(Key.FDQ, half);
				p.InverseQ = Pad(Key.FQI, half);
			}
			RSA r = RSA.Create();
			r.ImportParameters(p);
			return r;
		}

		static byte[] TrimZeros(byte[] V)
		{
			int i = 0;
			while (i < V.Length - 1 && V[i] == 0) i++;
			return V[i..];
		}

		static byte[] Pad(byte[] V, int Size)
		{
			byte[] t = TrimZeros(V ?? new byte[1]);
			if (t.Length >= Size) return t;
			byte[] r = new byte[Size];
			Buffer.BlockCopy(t, 0, r, Size - t.Length, t.Length);
			return r;
		}

		static ECCurve ToCurve(TSBJWECCurve Curve)
		{
			switch (Curve)
			{
				case TSBJWECCurve.jwecP256: return ECCurve.NamedCurves.nistP256;
				case TSBJWECCurve.jwecP384: return ECCurve.NamedCurves.nistP384;
				case TSBJWECCurve.jwecP521: return ECCurve.NamedCurves.nistP521;
				case TSBJWECCurve.jwecBP256R1: return ECCurve.NamedCurves.brainpoolP256r1;
				case TSBJWECCurve.jwecBP384R1: return ECCurve.NamedCurves.brainpoolP384r1;
				case TSBJWECCurve.jwecBP512R1: return ECCurve.NamedCurves.brainpoolP512r1;
			}
			throw new EElJWCryptoError(__Global.SInvalidCurve);
		}

		static ECDiffieHellman ToECDH(TSBJWECCurve Curve, byte[] X, byte[] Y, byte[] D)
		{
			ECParameters p = new ECParameters();
			p.Curve = ToCurve(Curve);
			p.Q = new ECPoint { X = X, Y = Y };
			if (D != null && D.Length > 0)
				p.D = D;
			return ECDiffieHellman.Create(p);
		}

		/// <summary>
		/// Concat KDF of RFC 7518 4.6.2 (NIST SP 800-56A, SHA-256) over the shared secret Z.
		/// </summary>
		protected internal static byte[] ConcatKDF(byte[] Z, string AlgorithmID, byte[] Apu, byte[] Apv, int KeyDataLen)
		{
			byte[] alg = Ascii(AlgorithmID);
			MemoryStream other = new MemoryStream();
			WriteLenPrefixed(other, alg);
			WriteLenPrefixed(other, Apu ?? new byte[0]);
			WriteLenPrefixed(other, Apv ?? new byte[0]);
			WriteUInt32(other, (uint)(KeyDataLen * 8));
			byte[] otherInfo = other.ToArray();
			byte[] result = new byte[KeyDataLen];
			int done = 0;
			for (uint counter = 1; done < KeyDataLen; counter++)
			{
				MemoryStream m = new MemoryStream();
				WriteUInt32(m, counter);
				m.Write(Z, 0, Z.Length);
				m.Write(otherInfo, 0, otherInfo.Length);
				byte[] h = SHA256.HashData(m.ToArray());
				int c = Math.Min(h.Length, KeyDataLen - done);
				Buffer.BlockCopy(h, 0, result, done, c);
				done += c;
			}
			return result;
		}

		static void WriteUInt32(Stream S, uint V)
		{
			S.WriteByte((byte)(V >> 24)); S.WriteByte((byte)(V >> 16)); S.WriteByte((byte)(V >> 8)); S.WriteByte((byte)V);
		}

		static void WriteLenPrefixed(Stream S, byte[] V)
		{
			WriteUInt32(S, (uint)V.Length);
			S.Write(V, 0, V.Length);
		}

		static byte[] PBES2Key(TSBJWKeyAlgorithm Alg, byte[] Password, byte[] Salt, int Count)
		{
			byte[] algName = Ascii(__Global.SKeyAlgorithmValues[(int)Alg]);
			byte[] salt = new byte[algName.Length + 1 + Salt.Length];
			Buffer.BlockCopy(algName, 0, salt, 0, algName.Length);
			Buffer.BlockCopy(Salt, 0, salt, algName.Length + 1, Salt.Length);
			HashAlgorithmName h = Alg == TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW ? HashAlgorithmName.SHA256 :
				(Alg == TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW ? HashAlgorithmName.SHA384 : HashAlgorithmName.SHA512);
			return Rfc2898DeriveBytes.Pbkdf2(Password, salt, Count, h, KwKeySize(Alg));
		}

		static byte[] SymKey(TElJWKey Key, int Size)
		{
			if (Key.KeyType != TSBJWKeyType.jwkOctetSequence || Key.KeyValue == null || (Size > 0 && Key.KeyValue.Length != Size))
				throw new EElJWCryptoError(__Global.SInvalidKeyInformation);
			return Key.KeyValue;
		}

		/// <summary>
		/// Makes the content key for Key and writes the header members the recipient needs
		/// (epk, iv/tag, p2s/p2c); returns the encrypted key (empty for dir and ECDH-ES).
		/// </summary>
		protected internal byte[] WrapKey(TSBJWKeyAlgorithm Alg, TElJWKey Key, TElJsonObject Header, ref byte[] Cek)
		{
			int cekSize = __Global.EncAlgBits[(int)FEncAlgorithm] / 8;
			switch (Alg)
			{
				case TSBJWKeyAlgorithm.jwkalDirect:
					Cek = (byte[])SymKey(Key, cekSize).Clone();
					return new byte[0];
				case TSBJWKeyAlgorithm.jwkalRSA1_5:
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP:
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP_256:
					if (Key.KeyType != TSBJWKeyType.jwkRSA)
						throw new EElJWCryptoError(__Global.SInvalidKeyType);
					Cek = GetRandom(cekSize);
					using (RSA r = ToRSA(Key, false))
						return r.Encrypt(Cek, Alg == TSBJWKeyAlgorithm.jwkalRSA1_5 ? RSAEncryptionPadding.Pkcs1 :
							(Alg == TSBJWKeyAlgorithm.jwkalRSA_OAEP ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.OaepSHA256));
				case TSBJWKeyAlgorithm.jwkalA128KW:
				case TSBJWKeyAlgorithm.jwkalA192KW:
				case TSBJWKeyAlgorithm.jwkalA256KW:
					Cek = GetRandom(cekSize);
					return AesKeyWrap(SymKey(Key, KwKeySize(Alg)), Cek);
				case TSBJWKeyAlgorithm.jwkalA128GCMKW:
				case TSBJWKeyAlgorithm.jwkalA192GCMKW:
				case TSBJWKeyAlgorithm.jwkalA256GCMKW:
					{
						Cek = GetRandom(cekSize);
						byte[] iv = GetRandom(12), tag = new byte[16], enc = new byte[Cek.Length];
						using (AesGcm g = new AesGcm(SymKey(Key, KwKeySize(Alg)), 16))
							g.Encrypt(iv, Cek, enc, tag);
						Header.SetStringValue("iv", ToB64U(iv));
						Header.SetStringValue("tag", ToB64U(tag));
						return enc;
					}
				case TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW:
					{
						byte[] salt = GetRandom(16);
						Header.SetStringValue("p2s", ToB64U(salt));
						Header.SetIntegerValue("p2c", FPBES2Count);
						Cek = GetRandom(cekSize);
						return AesKeyWrap(PBES2Key(Alg, SymKey(Key, 0), salt, FPBES2Count), Cek);
					}
				case TSBJWKeyAlgorithm.jwkalECDH_ES:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW:
					{
						if (Key.KeyType != TSBJWKeyType.jwkEllipticCurve)
							throw new EElJWCryptoError(__Global.SInvalidKeyType);
						byte[] z;
						TElJWKey epk = new TElJWKey(this);
						using (ECDiffieHellman peer = ToECDH(Key.FCurve, Key.FX, Key.FY, null))
						using (ECDiffieHellman eph = ECDiffieHellman.Create(ToCurve(Key.FCurve)))
						{
							z = eph.DeriveRawSecretAgreement(peer.PublicKey);
							ECParameters ep = eph.ExportParameters(false);
							epk.FKeyType = TSBJWKeyType.jwkEllipticCurve;
							epk.FCurve = Key.FCurve;
							epk.FX = ep.Q.X;
							epk.FY = ep.Q.Y;
						}
						TElJsonObject epkJson = epk.SaveToJSON(true, true);
						Header.SetValue("epk", epkJson);
						byte[] apu = __Global.GetJSONByteArrayUrl(Header, "apu", false);
						byte[] apv = __Global.GetJSONByteArrayUrl(Header, "apv", false);
						if (Alg == TSBJWKeyAlgorithm.jwkalECDH_ES)
						{
							Cek = ConcatKDF(z, __Global.SEncAlgorithmValues[(int)FEncAlgorithm], apu, apv, cekSize);
							return new byte[0];
						}
						byte[] kek = ConcatKDF(z, __Global.SKeyAlgorithmValues[(int)Alg], apu, apv, KwKeySize(Alg));
						Cek = GetRandom(cekSize);
						return AesKeyWrap(kek, Cek);
					}
			}
			throw new EElJWCryptoError(__Global.SUnknownKeyAlgorithm);
		}

		/// <summary>
		/// Recovers the content key from the encrypted key and the header members.
		/// </summary>
		protected internal byte[] UnwrapKey(TSBJWKeyAlgorithm Alg, TSBJWEncAlgorithm Enc, TElJWKey Key, TElJsonObject Prot, TElJsonObject Unprot, TElJsonObject PerRecipient, byte[] EncryptedKey)
		{
			int cekSize = __Global.EncAlgBits[(int)Enc] / 8;
			switch (Alg)
			{
				case TSBJWKeyAlgorithm.jwkalDirect:
					if (EncryptedKey.Length != 0)
						throw new EElJWCryptoError(__Global.SInvalidDecriptionInput);
					return SymKey(Key, cekSize);
				case TSBJWKeyAlgorithm.jwkalRSA1_5:
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP:
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP_256:
					if (Key.KeyType != TSBJWKeyType.jwkRSA)
						throw new EElJWCryptoError(__Global.SInvalidKeyType);
					using (RSA r = ToRSA(Key, true))
						return r.Decrypt(EncryptedKey, Alg == TSBJWKeyAlgorithm.jwkalRSA1_5 ? RSAEncryptionPadding.Pkcs1 :
							(Alg == TSBJWKeyAlgorithm.jwkalRSA_OAEP ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.OaepSHA256));
				case TSBJWKeyAlgorithm.jwkalA128KW:
				case TSBJWKeyAlgorithm.jwkalA192KW:
				case TSBJWKeyAlgorithm.jwkalA256KW:
					return AesKeyUnwrap(SymKey(Key, KwKeySize(Alg)), EncryptedKey);
				case TSBJWKeyAlgorithm.jwkalA128GCMKW:
				case TSBJWKeyAlgorithm.jwkalA192GCMKW:
				case TSBJWKeyAlgorithm.jwkalA256GCMKW:
					{
						byte[] iv = B64U(GetStringValueFromHeaders(Prot, Unprot, PerRecipient, true, "iv", ""));
						byte[] tag = B64U(GetStringValueFromHeaders(Prot, Unprot, PerRecipient, true, "tag", ""));
						byte[] cek = new byte[EncryptedKey.Length];
						using (AesGcm g = new AesGcm(SymKey(Key, KwKeySize(Alg)), tag.Length))
							g.Decrypt(iv, EncryptedKey, tag, cek);
						return cek;
					}
				case TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW:
					{
						byte[] salt = B64U(GetStringValueFromHeaders(Prot, Unprot, PerRecipient, true, "p2s", ""));
						int count = GetIntValueFromHeaders(Prot, Unprot, PerRecipient, true, "p2c", 0);
						if (count <= 0)
							throw new EElJWCryptoError(__Global.SInvalidHeaderParams);
						return AesKeyUnwrap(PBES2Key(Alg, SymKey(Key, 0), salt, count), EncryptedKey);
					}
				case TSBJWKeyAlgorithm.jwkalECDH_ES:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW:
					{
						if (Key.KeyType != TSBJWKeyType.jwkEllipticCurve)
							throw new EElJWCryptoError(__Global.SInvalidKeyType);
						TElJsonObject epkJson = GetObjectValueFromHeaders(Prot, Unprot, PerRecipient, true, "epk");
						TElJWKey epk = new TElJWKey(this);
						epk.LoadFromJSON(epkJson, TSBJWKeyUse.jwuseUnknown, TSBJWKeyType.jwkEllipticCurve);
						if (epk.FCurve != Key.FCurve)
							throw new EElJWCryptoError(__Global.SInvalidCurve);
						byte[] z;
						using (ECDiffieHellman own = ToECDH(Key.FCurve, Key.FX, Key.FY, Key.FD))
						using (ECDiffieHellman peer = ToECDH(epk.FCurve, epk.FX, epk.FY, null))
							z = own.DeriveRawSecretAgreement(peer.PublicKey);
						string apuS = GetStringValueFromHeaders(Prot, Unprot, PerRecipient, false, "apu", "");
						string apvS = GetStringValueFromHeaders(Prot, Unprot, PerRecipient, false, "apv", "");
						byte[] apu = apuS.Length > 0 ? B64U(apuS) : null;
						byte[] apv = apvS.Length > 0 ? B64U(apvS) : null;
						if (Alg == TSBJWKeyAlgorithm.jwkalECDH_ES)
						{
							if (EncryptedKey.Length != 0)
								throw new EElJWCryptoError(__Global.SInvalidDecriptionInput);
							return ConcatKDF(z, __Global.SEncAlgorithmValues[(int)Enc], apu, apv, cekSize);
						}
						return AesKeyUnwrap(ConcatKDF(z, __Global.SKeyAlgorithmValues[(int)Alg], apu, apv, KwKeySize(Alg)), EncryptedKey);
					}
			}
			throw new EElJWCryptoError(__Global.SUnknownKeyAlgorithm);
		}

		// ---- content encryption ----

		static int TagLength(TSBJWEncAlgorithm Enc)
		{
			return Enc <= TSBJWEncAlgorithm.jwealA256CBC_HS512 ? __Global.EncAlgBits[(int)Enc] / 16 : 16;
		}

		static byte[] CbcHmacTag(TSBJWEncAlgorithm Enc, byte[] MacKey, byte[] Aad, byte[] Iv, byte[] Cipher)
		{
			byte[] al = new byte[8];
			System.Buffers.Binary.BinaryPrimitives.WriteUInt64BigEndian(al, (ulong)Aad.Length * 8);
			byte[] input = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { Aad, Iv, Cipher, al });
			byte[] mac;
			if (Enc == TSBJWEncAlgorithm.jwealA128CBC_HS256) mac = HMACSHA256.HashData(MacKey, input);
			else if (Enc == TSBJWEncAlgorithm.jwealA192CBC_HS384) mac = HMACSHA384.HashData(MacKey, input);
			else mac = HMACSHA512.HashData(MacKey, input);
			return mac[..TagLength(Enc)];
		}

		protected internal static void EncryptContent(TSBJWEncAlgorithm Enc, byte[] Cek, byte[] Iv, byte[] Plain, byte[] Aad, out byte[] Cipher, out byte[] Tag)
		{
			if (Enc <= TSBJWEncAlgorithm.jwealA256CBC_HS512)
			{
				int half = Cek.Length / 2;
				using (Aes aes = Aes.Create())
				{
					aes.Key = Cek[half..];
					Cipher = aes.EncryptCbc(Plain, Iv, PaddingMode.PKCS7);
				}
				Tag = CbcHmacTag(Enc, Cek[..half], Aad, Iv, Cipher);
			}
			else
			{
				Cipher = new byte[Plain.Length];
				Tag = new byte[16];
				using (AesGcm g = new AesGcm(Cek, 16))
					g.Encrypt(Iv, Plain, Cipher, Tag, Aad);
			}
		}

		/// <summary>
		/// Gives null when the authentication tag does not match.
		/// </summary>
		protected internal static byte[] DecryptContent(TSBJWEncAlgorithm Enc, byte[] Cek, byte[] Iv, byte[] Cipher, byte[] Aad, byte[] Tag)
		{
			if (Cek.Length != __Global.EncAlgBits[(int)Enc] / 8)
				throw new EElJWCryptoError(__Global.SInvalidKeyInformation);
			if (Enc <= TSBJWEncAlgorithm.jwealA256CBC_HS512)
			{
				int half = Cek.Length / 2;
				byte[] expected = CbcHmacTag(Enc, Cek[..half], Aad, Iv, Cipher);
				if (Tag.Length != expected.Length || !CryptographicOperations.FixedTimeEquals(Tag, expected))
					return null;
				using (Aes aes = Aes.Create())
				{
					aes.Key = Cek[half..];
					return aes.DecryptCbc(Cipher, Iv, PaddingMode.PKCS7);
				}
			}
			byte[] plain = new byte[Cipher.Length];
			try
			{
				using (AesGcm g = new AesGcm(Cek, Tag.Length))
					g.Decrypt(Iv, Cipher, Tag, plain, Aad);
			}
			catch (AuthenticationTagMismatchException)
			{
				return null;
			}
			return plain;
		}

		static byte[] Deflate(byte[] Data)
		{
			MemoryStream m = new MemoryStream();
			using (DeflateStream d = new DeflateStream(m, CompressionLevel.Optimal, true))
				d.Write(Data, 0, Data.Length);
			return m.ToArray();
		}

		static byte[] Inflate(byte[] Data)
		{
			MemoryStream m = new MemoryStream();
			using (DeflateStream d = new DeflateStream(new MemoryStream(Data), CompressionMode.Decompress))
				d.CopyTo(m);
			return m.ToArray();
		}

		/// <summary>
		/// One encryption: builds the protected header (alg, enc, zip, key members), the content
		/// key and its encrypted form, then the ciphertext and tag over the plaintext.
		/// </summary>
		protected internal void Encrypt(TElJWKey Key, bool WithAad, out string EncodedHeader, out byte[] EncryptedKey, out byte[] Iv, out byte[] Cipher, out byte[] Tag)
		{
			if (Key == null)
				throw new EElJWCryptoError(__Global.SKeyAbsent);
			if (FData == null || FData.Length == 0)
				throw new EElJWCryptoError(__Global.SEmptyPlaintext);
			TSBJWKeyAlgorithm alg = ChooseKeyAlgorithm(Key);
			TElJsonObject header = new TElJsonObject();
			header.Assign(FProtectedHeader);
			header.SetStringValue("alg", __Global.SKeyAlgorithmValues[(int)alg]);
			header.SetStringValue("enc", __Global.SEncAlgorithmValues[(int)FEncAlgorithm]);
			if (FCompression == TSBJWCompression.jwcDeflate)
				header.SetStringValue("zip", __Global.SCompressionValues[1]);
			UpdateHeadersFromKey(header, null, null, Key);
			byte[] cek = null;
			EncryptedKey = WrapKey(alg, Key, header, ref cek);
			EncodedHeader = ToB64U(SBStrUtils.__Global.StrToUTF8(header.Write()));
			string aad = EncodedHeader;
			if (WithAad && FAddAuthData != null && FAddAuthData.Length > 0)
				aad = aad + "." + ToB64U(FAddAuthData);
			Iv = GetRandom(__Global.EncIVSize[(int)FEncAlgorithm]);
			byte[] plain = FCompression == TSBJWCompression.jwcDeflate ? Deflate(FData) : FData;
			EncryptContent(FEncAlgorithm, cek, Iv, plain, Ascii(aad), out Cipher, out Tag);
			Array.Clear(cek, 0, cek.Length);
		}

		public string EncryptToCompact(TElJWKey Key)
		{
			Encrypt(Key, false, out string header, out byte[] ek, out byte[] iv, out byte[] c, out byte[] tag);
			return header + "." + ToB64U(ek) + "." + ToB64U(iv) + "." + ToB64U(c) + "." + ToB64U(tag);
		}

		/// <summary>
		/// Encrypts with a password (an octet key of its UTF-8 bytes, meant for PBES2).
		/// </summary>
		public string EncryptToCompact(string Password)
		{
			TElJWKey key = CreatePasswordKey(Password);
			try
			{
				return EncryptToCompact(key);
			}
			finally
			{
				object obj = key;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Flattened JSON serialization: protected, unprotected (when set), encrypted_key, iv,
		/// ciphertext, tag and aad (when AddAuthData is set).
		/// </summary>
		public TElJsonObject EncryptToJSON(TElJWKey Key)
		{
			Encrypt(Key, true, out string header, out byte[] ek, out byte[] iv, out byte[] c, out byte[] tag);
			TElJsonObject result = new TElJsonObject();
			result.SetStringValue("protected", header);
			if (FUnprotectedHeader != null && FUnprotectedHeader.Count > 0)
				result.SetValue("unprotected", FUnprotectedHeader.Clone());
			if (ek.Length > 0)
				result.SetStringValue("encrypted_key", ToB64U(ek));
			result.SetStringValue("iv", ToB64U(iv));
			result.SetStringValue("ciphertext", ToB64U(c));
			result.SetStringValue("tag", ToB64U(tag));
			if (FAddAuthData != null && FAddAuthData.Length > 0)
				result.SetStringValue("aad", ToB64U(FAddAuthData));
			return result;
		}

		public TElJsonObject EncryptToJSON(string Password)
		{
			TElJWKey key = CreatePasswordKey(Password);
			try
			{
				return EncryptToJSON(key);
			}
			finally
			{
				object obj = key;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Decrypts for one recipient; the result code tells what failed.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptRecipient(string EncodedHeader, TElJsonObject Unprot, TElJsonObject PerRecipient, byte[] EncryptedKey, byte[] Iv, byte[] Cipher, byte[] Tag, string Aad, TElJWKey Key)
		{
			TElJsonObject prot;
			try
			{
				prot = EncodedHeader.Length > 0 ? __Global.GetJSONObject(TElJsonEntity.Read(SBStrUtils.__Global.UTF8ToStr(B64U(EncodedHeader))), true) : new TElJsonObject();
			}
			catch (Exception)
			{
				return TSBJWDecryptionResult.jwdrInvalidInput;
			}
			TSBJWKeyAlgorithm alg = __Global.ParseKeyAlgorithm(GetStringValueFromHeaders(prot, Unprot, PerRecipient, false, "alg", ""));
			TSBJWEncAlgorithm enc;
			TSBJWCompression zip;
			try
			{
				enc = __Global.ParseEncAlgorithm(GetStringValueFromHeaders(prot, Unprot, PerRecipient, true, "enc", ""));
				zip = __Global.ParseCompression(GetStringValueFromHeaders(prot, Unprot, PerRecipient, false, "zip", ""));
			}
			catch (EElJWCryptoError)
			{
				return TSBJWDecryptionResult.jwdrInvalidInput;
			}
			if (alg == TSBJWKeyAlgorithm.jwkalUnknown)
				return TSBJWDecryptionResult.jwdrInvalidInput;
			int bits = alg == TSBJWKeyAlgorithm.jwkalDirect ? __Global.EncAlgBits[(int)enc] : __Global.KeyAlgBits[(int)alg];
			string kid = GetStringValueFromHeaders(prot, Unprot, PerRecipient, false, "kid", "");
			if (Key == null || !Key.IsCompatible(GetKeyUse(false), __Global.KeyAlgKeys[(int)alg], bits) ||
				(!SBStrUtils.__Global.StringIsEmpty(kid) && !SBStrUtils.__Global.StringIsEmpty(Key.KeyID) && kid != Key.KeyID))
				return TSBJWDecryptionResult.jwdrKeyNotFound;
			byte[] cek;
			try
			{
				cek = UnwrapKey(alg, enc, Key, prot, Unprot, PerRecipient, EncryptedKey);
			}
			catch (Exception)
			{
				return TSBJWDecryptionResult.jwdrFailure;
			}
			byte[] plain;
			try
			{
				plain = DecryptContent(enc, cek, Iv, Cipher, Ascii(Aad), Tag);
			}
			catch (Exception)
			{
				return TSBJWDecryptionResult.jwdrFailure;
			}
			if (plain == null)
				return TSBJWDecryptionResult.jwdrInvalidAuthTag;
			if (zip == TSBJWCompression.jwcDeflate)
			{
				try
				{
					plain = Inflate(plain);
				}
				catch (Exception)
				{
					return TSBJWDecryptionResult.jwdrInvalidCompression;
				}
			}
			FData = plain;
			FProtectedHeader.Assign(prot);
			FEncAlgorithm = enc;
			FCompression = zip;
			return TSBJWDecryptionResult.jwdrSuccess;
		}

		/// <summary>
		/// Decrypts a compact or JSON serialized JWE with Key. Results holds one code per
		/// recipient; true when one of them decrypted (Plaintext then holds the content).
		/// </summary>
		public bool TryDecrypt(string Value, TElJWKey Key)
		{
			FResults = new TSBJWDecryptionResult[0];
			string v = Value == null ? "" : Value.Trim();
			if (v.StartsWith("{"))
			{
				TElJsonObject json;
				try
				{
					json = __Global.GetJSONObject(TElJsonEntity.Read(v), true);
				}
				catch (Exception)
				{
					FResults = new TSBJWDecryptionResult[] { TSBJWDecryptionResult.jwdrInvalidInput };
					return false;
				}
				return TryDecrypt(json, Key);
			}
			string[] parts = v.Split('.');
			if (parts.Length != TSBJWSerializationType.jwstEncrypted)
			{
				FResults = new TSBJWDecryptionResult[] { TSBJWDecryptionResult.jwdrInvalidInput };
				return false;
			}
			TSBJWDecryptionResult r;
			try
			{
				r = DecryptRecipient(parts[0], null, null, B64U(parts[1]), B64U(parts[2]), B64U(parts[3]), B64U(parts[4]), parts[0], Key);
			}
			catch (Exception)
			{
				r = TSBJWDecryptionResult.jwdrInvalidInput;
			}
			FResults = new TSBJWDecryptionResult[] { r };
			return r == TSBJWDecryptionResult.jwdrSuccess;
		}

		public bool TryDecrypt(TElJsonObject Value, TElJWKey Key)
		{
			try
			{
				string prot = __Global.GetJSONValueIfExists(Value, "protected", "");
				TElJsonObject unprot = Value.GetValueIfExists("unprotected") as TElJsonObject;
				byte[] iv = __Global.GetJSONByteArrayUrl(Value, "iv", true);
				byte[] c = __Global.GetJSONByteArrayUrl(Value, "ciphertext", true);
				byte[] tag = __Global.GetJSONByteArrayUrl(Value, "tag", true);
				string aadS = __Global.GetJSONValueIfExists(Value, "aad", "");
				string aad = aadS.Length > 0 ? prot + "." + aadS : prot;
				FAddAuthData = aadS.Length > 0 ? B64U(aadS) : SBUtils.__Global.EmptyArray();
				TElJsonArray recipients = Value.GetArrayIfExists("recipients");
				if (recipients == null)
				{
					TElJsonObject h = Value.GetValueIfExists("header") as TElJsonObject;
					TSBJWDecryptionResult r = DecryptRecipient(prot, unprot, h, __Global.GetJSONByteArrayUrl(Value, "encrypted_key", false), iv, c, tag, aad, Key);
					FResults = new TSBJWDecryptionResult[] { r };
					return r == TSBJWDecryptionResult.jwdrSuccess;
				}
				FResults = new TSBJWDecryptionResult[recipients.Length];
				bool ok = false;
				for (int i = 0; i < recipients.Length; i++)
				{
					TElJsonObject rec = __Global.GetJSONObject(recipients[i], false);
					TElJsonObject h = rec.GetValueIfExists("header") as TElJsonObject;
					FResults[i] = ok ? TSBJWDecryptionResult.jwdrKeyNotFound :
						DecryptRecipient(prot, unprot, h, __Global.GetJSONByteArrayUrl(rec, "encrypted_key", false), iv, c, tag, aad, Key);
					ok = ok || FResults[i] == TSBJWDecryptionResult.jwdrSuccess;
				}
				return ok;
			}
			catch (Exception)
			{
				FResults = new TSBJWDecryptionResult[] { TSBJWDecryptionResult.jwdrInvalidInput };
				return false;
			}
		}

		public TSBJWEncAlgorithm EncAlgorithm
		{
			get { return FEncAlgorithm; }
			set { FEncAlgorithm = value; }
		}

		public TSBJWKeyAlgorithm KeyAlgorithm
		{
			get { return FKeyAlgorithm; }
			set { FKeyAlgorithm = value; }
		}

		public TSBJWCompression Compression
		{
			get { return FCompression; }
			set { FCompression = value; }
		}

		/// <summary>
		/// Additional authenticated data of the JSON serialization ("aad").
		/// </summary>
		public byte[] AddAuthData
		{
			get { return FAddAuthData; }
			set { FAddAuthData = SBUtils.__Global.CloneArray(value); }
		}

		public byte[] Plaintext
		{
			get { return GetData(); }
			set { SetData(value); }
		}

		public string PlaintextAsString
		{
			get { return GetDataAsString(); }
			set { SetDataAsString(value); }
		}

		public TElJsonObject PlaintextAsJSON
		{
			get { return GetDataAsJSON(); }
			set { SetDataAsJSON(value); }
		}

		public TSBJWDecryptionResult[] Results
		{
			get { return FResults; }
		}
	}
}
