using System;
using SBSymmetricCrypto;
using SBCryptoProv;

namespace SBXMLEnc
{
	/// <summary>
	/// The block-cipher key wrap of XML encryption (RFC 3394, used for AES and, with the same
	/// steps, for Camellia and SEED): six rounds over the 64-bit halves with the A6A6A6A6A6A6A6A6
	/// integrity value, each step one ECB block operation of the library's cipher.
	/// </summary>
	internal static class TKeyWrap
	{
		internal static TElSymmetricCrypto CreateBlockCipher(int Algorithm, byte[] KeyEncryptionKey, TElCustomCryptoProviderManager Manager, out TElSymmetricKeyMaterial KeyMaterial)
		{
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			TElSymmetricCrypto Crypto;
			try
			{
				Factory.CryptoProviderManager = Manager;
				Crypto = Factory.CreateInstance(Algorithm, TSBSymmetricCryptoMode.cmECB);
			}
			finally
			{
				object FactoryObj = Factory;
				SBUtils.__Global.FreeAndNil(ref FactoryObj);
			}
			if (Crypto == null)
				throw new SBXMLDefs.EElXMLEncryptionError(726033, "The Key Wrap method is incorrect.");
			KeyMaterial = new TElSymmetricKeyMaterial(Manager, (TElCustomCryptoProvider)null);
			KeyMaterial.Key = KeyEncryptionKey;
			KeyMaterial.IV = new byte[Crypto.BlockSize];
			Crypto.KeyMaterial = KeyMaterial;
			Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
			return Crypto;
		}

		internal static byte[] Block(TElSymmetricCrypto Crypto, byte[] In, bool Encrypt)
		{
			byte[] Out = new byte[In.Length];
			int Size = Out.Length;
			if (Encrypt)
				Crypto.Encrypt(In, 0, In.Length, ref Out, 0, ref Size);
			else
				Crypto.Decrypt(In, 0, In.Length, ref Out, 0, ref Size);
			return Out;
		}

		internal static byte[] Wrap(TElSymmetricCrypto Crypto, byte[] Key)
		{
			int N = Key.Length / 8;
			byte[] A = (byte[])__Global.KeyWrap_AES_IV.Clone();
			byte[] R = (byte[])Key.Clone();
			byte[] B = new byte[16];
			for (int J = 0; J <= 5; J++)
				for (int I = 1; I <= N; I++)
				{
					Array.Copy(A, 0, B, 0, 8);
					Array.Copy(R, (I - 1) * 8, B, 8, 8);
					byte[] E = Block(Crypto, B, true);
					ulong T = (ulong)(N * J + I);
					for (int K = 0; K < 8; K++)
						A[K] = (byte)(E[K] ^ (byte)(T >> (8 * (7 - K))));
					Array.Copy(E, 8, R, (I - 1) * 8, 8);
				}
			byte[] Result = new byte[8 + R.Length];
			Array.Copy(A, Result, 8);
			Array.Copy(R, 0, Result, 8, R.Length);
			return Result;
		}

		internal static byte[] Unwrap(TElSymmetricCrypto Crypto, byte[] Wrapped)
		{
			int N = Wrapped.Length / 8 - 1;
			byte[] A = new byte[8];
			Array.Copy(Wrapped, A, 8);
			byte[] R = new byte[N * 8];
			Array.Copy(Wrapped, 8, R, 0, R.Length);
			byte[] B = new byte[16];
			for (int J = 5; J >= 0; J--)
				for (int I = N; I >= 1; I--)
				{
					ulong T = (ulong)(N * J + I);
					for (int K = 0; K < 8; K++)
						B[K] = (byte)(A[K] ^ (byte)(T >> (8 * (7 - K))));
					Array.Copy(R, (I - 1) * 8, B, 8, 8);
					byte[] D = Block(Crypto, B, false);
					Array.Copy(D, 0, A, 0, 8);
					Array.Copy(D, 8, R, (I - 1) * 8, 8);
				}
			for (int K = 0; K < 8; K++)
				if (A[K] != __Global.KeyWrap_AES_IV[K])
					return null;
			return R;
		}
	}

	public partial class TElXMLEncryptor
	{
		/// <summary>
		/// Wraps WrappedKey (a multiple of 8 bytes, at least 16) under the KEK with the
		/// algorithm's block cipher.
		/// </summary>
		protected byte[] AESKeyWrapEncrypt(int Algorithm, byte[] WrappedKey, byte[] KeyEncryptionKey)
		{
			if (WrappedKey == null || WrappedKey.Length < 16 || WrappedKey.Length % 8 != 0)
				throw new SBXMLDefs.EElXMLEncryptionError(726028, "The key to wrap must be a multiple of 8 bytes, at least 16.");
			TElSymmetricKeyMaterial KeyMaterial;
			TElSymmetricCrypto Crypto = TKeyWrap.CreateBlockCipher(Algorithm, KeyEncryptionKey, FCryptoProviderManager, out KeyMaterial);
			try
			{
				return TKeyWrap.Wrap(Crypto, WrappedKey);
			}
			finally
			{
				Crypto.Free();
				KeyMaterial.Free();
			}
		}

		/// <summary>
		/// The Triple DES key wrap, the reverse of the decryptor's: the key with the first 8 bytes
		/// of its SHA-1 hash appended is encrypted in CBC mode under a random IV, IV and result are
		/// joined and byte-reversed, and that is encrypted again with the fixed wrap IV.
		/// </summary>
		protected byte[] TripleDESKeyWrapEncrypt(byte[] WrappedKey, byte[] KeyEncryptionKey)
		{
			byte[] Icv = SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(WrappedKey));
			byte[] CekIcv = new byte[WrappedKey.Length + 8];
			Array.Copy(WrappedKey, CekIcv, WrappedKey.Length);
			Array.Copy(Icv, 0, CekIcv, WrappedKey.Length, 8);
			byte[] IV = new byte[8];
			SBRandom.__Global.SBRndGenerate(IV, 0, 8);
			TEl3DESSymmetricCrypto Crypto = new TEl3DESSymmetricCrypto(28675, TSBSymmetricCryptoMode.cmCBC, FCryptoProviderManager, (TElCustomCryptoProvider)null);
			TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
			try
			{
				Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
				KeyMaterial.Key = KeyEncryptionKey;
				KeyMaterial.IV = IV;
				Crypto.KeyMaterial = KeyMaterial;
				byte[] Temp1 = new byte[CekIcv.Length];
				int Size = Temp1.Length;
				Crypto.Encrypt(CekIcv, 0, CekIcv.Length, ref Temp1, 0, ref Size);
				byte[] Temp3 = new byte[8 + Size];
				Array.Copy(IV, Temp3, 8);
				Array.Copy(Temp1, 0, Temp3, 8, Size);
				Array.Reverse(Temp3);
				KeyMaterial.IV = (byte[])__Global.KeyWrap_TripleDES_IV.Clone();
				Crypto.KeyMaterial = KeyMaterial;
				byte[] Result = new byte[Temp3.Length];
				Size = Result.Length;
				Crypto.Encrypt(Temp3, 0, Temp3.Length, ref Result, 0, ref Size);
				return Result;
			}
			finally
			{
				Crypto.Free();
				KeyMaterial.Free();
			}
		}
	}

	public partial class TElXMLDecryptor
	{
		/// <summary>
		/// Unwraps a key wrapped with the algorithm's block cipher; a wrong KEK or damaged data
		/// fails the integrity check.
		/// </summary>
		protected byte[] AESKeyWrapDecrypt(int Algorithm, byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey)
		{
			if (EncryptedWrappedKey == null || EncryptedWrappedKey.Length < 24 || EncryptedWrappedKey.Length % 8 != 0)
				throw new SBXMLDefs.EElXMLDecryptionError(726037, "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect.");
			TElSymmetricKeyMaterial KeyMaterial;
			TElSymmetricCrypto Crypto = TKeyWrap.CreateBlockCipher(Algorithm, KeyEncryptionKey, FCryptoProviderManager, out KeyMaterial);
			try
			{
				byte[] Result = TKeyWrap.Unwrap(Crypto, EncryptedWrappedKey);
				if (Result == null)
					throw new SBXMLDefs.EElXMLDecryptionError(726037, "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect.");
				return Result;
			}
			finally
			{
				Crypto.Free();
				KeyMaterial.Free();
			}
		}
	}
}
