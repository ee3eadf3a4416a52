namespace SBSymmetricCrypto
{
	public partial class TElAESSymmetricCrypto
	{
		// AES key wrap (RFC 3394) behind KeyWrapEncrypt/KeyWrapDecrypt. The key-encryption key's
		// length picks AES-128/192/256; a null or empty IV means the default A6A6A6A6A6A6A6A6.

		static void WrapKeySchedule(byte[] KeyEncryptionKey, bool Decrypt, out uint[] Schedule)
		{
			int len = KeyEncryptionKey == null ? 0 : KeyEncryptionKey.Length;
			if (len == 16)
				SBAES.__Global.ExpandKeyForEncryption128(KeyEncryptionKey, out Schedule);
			else if (len == 24)
				SBAES.__Global.ExpandKeyForEncryption192(KeyEncryptionKey, out Schedule);
			else if (len == 32)
				SBAES.__Global.ExpandKeyForEncryption256(KeyEncryptionKey, out Schedule);
			else
				throw new EElSymmetricCryptoError("Invalid key encryption key length");
			if (Decrypt)
				SBAES.__Global.ExpandKeyForDecryption128(ref Schedule);
		}

		static uint BE(byte[] B, int I)
		{
			return (uint)(B[I] << 24 | B[I + 1] << 16 | B[I + 2] << 8 | B[I + 3]);
		}

		static void PutBE(uint V, byte[] B, int I)
		{
			B[I] = (byte)(V >> 24);
			B[I + 1] = (byte)(V >> 16);
			B[I + 2] = (byte)(V >> 8);
			B[I + 3] = (byte)V;
		}

		static void Block(byte[] Buf, uint[] Schedule, bool Decrypt)
		{
			uint b0 = BE(Buf, 0), b1 = BE(Buf, 4), b2 = BE(Buf, 8), b3 = BE(Buf, 12);
			if (Decrypt)
				SBAES.__Global.Decrypt128(ref b0, ref b1, ref b2, ref b3, Schedule);
			else
				SBAES.__Global.Encrypt128(ref b0, ref b1, ref b2, ref b3, Schedule);
			PutBE(b0, Buf, 0);
			PutBE(b1, Buf, 4);
			PutBE(b2, Buf, 8);
			PutBE(b3, Buf, 12);
		}

		static byte[] WrapIV(byte[] IV)
		{
			if (IV == null || IV.Length == 0)
				return GetDefaultKeyWrapIVInternal(TElAESSymmetricCrypto.MetaClass.Instance);
			if (IV.Length != 8)
				throw new EElSymmetricCryptoError("Invalid key wrap IV length");
			return IV;
		}

		protected internal static byte[] ghk(TElAESSymmetricCrypto.MetaClass _Self, int Algorithm, byte[] WrappedKey, byte[] KeyEncryptionKey, byte[] IV, SBCryptoProv.TElCustomCryptoProviderManager Manager)
		{
			int len = WrappedKey == null ? 0 : WrappedKey.Length;
			if (len < 16 || len % 8 != 0)
				throw new EElSymmetricCryptoError("Invalid length of the key to wrap");
			uint[] schedule;
			WrapKeySchedule(KeyEncryptionKey, false, out schedule);
			int n = len / 8;
			byte[] r = new byte[8 + len];
			System.Array.Copy(WrapIV(IV), 0, r, 0, 8);
			System.Array.Copy(WrappedKey, 0, r, 8, len);
			byte[] b = new byte[16];
			for (int j = 0; j <= 5; j++)
			{
				for (int i = 1; i <= n; i++)
				{
					System.Array.Copy(r, 0, b, 0, 8);
					System.Array.Copy(r, 8 * i, b, 8, 8);
					Block(b, schedule, false);
					ulong t = (ulong)(n * j + i);
					for (int k = 0; k < 8; k++)
						b[7 - k] ^= (byte)(t >> (8 * k));
					System.Array.Copy(b, 0, r, 0, 8);
					System.Array.Copy(b, 8, r, 8 * i, 8);
				}
			}
			return r;
		}

		protected internal static byte[] ghl(TElAESSymmetricCrypto.MetaClass _Self, int Algorithm, byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey, byte[] IV, SBCryptoProv.TElCustomCryptoProviderManager Manager)
		{
			int len = EncryptedWrappedKey == null ? 0 : EncryptedWrappedKey.Length;
			if (len < 24 || len % 8 != 0)
				throw new EElSymmetricCryptoError("Invalid length of the wrapped key");
			uint[] schedule;
			WrapKeySchedule(KeyEncryptionKey, true, out schedule);
			int n = len / 8 - 1;
			byte[] r = (byte[])EncryptedWrappedKey.Clone();
			byte[] b = new byte[16];
			for (int j = 5; j >= 0; j--)
			{
				for (int i = n; i >= 1; i--)
				{
					System.Array.Copy(r, 0, b, 0, 8);
					ulong t = (ulong)(n * j + i);
					for (int k = 0; k < 8; k++)
						b[7 - k] ^= (byte)(t >> (8 * k));
					System.Array.Copy(r, 8 * i, b, 8, 8);
					Block(b, schedule, true);
					System.Array.Copy(b, 0, r, 0, 8);
					System.Array.Copy(b, 8, r, 8 * i, 8);
				}
			}
			byte[] iv = WrapIV(IV);
			int diff = 0;
			for (int k = 0; k < 8; k++)
				diff |= r[k] ^ iv[k];
			if (diff != 0)
				throw new EElSymmetricCryptoError("Key unwrap integrity check failed");
			byte[] result = new byte[len - 8];
			System.Array.Copy(r, 8, result, 0, result.Length);
			return result;
		}
	}
}
