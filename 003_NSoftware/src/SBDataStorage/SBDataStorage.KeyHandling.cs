using System;

namespace SBDataStorage
{
	public partial class TElDefaultDataStorageSecurityHandler
	{
		private static uint ReadCRC(byte[] Value, int Index)
		{
			return ((uint)Value[Index] << 24) | ((uint)Value[Index + 1] << 16) | ((uint)Value[Index + 2] << 8) | Value[Index + 3];
		}

		/// <summary>
		/// The reverse of AddChecksumToKey: checks the trailing big-endian CRC-32 (seed 0xFEFF0123)
		/// of an unwrapped key blob and returns the blob without it; a wrong key gives a mismatch.
		/// </summary>
		protected internal byte[] ExtractKey(byte[] Key)
		{
			int len = Key != null ? Key.Length : 0;
			if (len < 4 || SBCRC.__Global.CRC32(Key, 0, len - 4, 0xFEFF0123u) != ReadCRC(Key, len - 4))
				throw new EElDataStorageSecurityHandlerError("Failed to extract key material");
			return SBUtils.__Global.CloneArray(Key, 0, len - 4);
		}

		/// <summary>
		/// The reverse of AddChecksumToProtUserData: checks the trailing big-endian CRC-32 of the
		/// decrypted protected user data and returns the data without it.
		/// </summary>
		protected internal byte[] CheckAndTrimChecksumFromProtUserData(byte[] Value)
		{
			int len = Value != null ? Value.Length : 0;
			if (len < 4 || SBCRC.__Global.CRC32(Value, 0, len - 4) != ReadCRC(Value, len - 4))
				throw new EElDataStorageSecurityHandlerError("Protected user data checksum mismatch");
			return SBUtils.__Global.CloneArray(Value, 0, len - 4);
		}
	}

	public partial class TElDSEncryptedDataKeyProtectionHandler
	{
		/// <summary>
		/// The key that wraps the storage key: derived from a generic key (a secret of any length)
		/// for the content algorithm Alg, as many octets as Alg takes (DES 8, 3DES 24, AES 16/24/32;
		/// variable-length ciphers 16), by SHA-256 over a big-endian block counter and the secret
		/// (counter 1, 2, ... concatenated, cut to length). The same secret and algorithm give the
		/// same key, which is all SetKey and DecryptKey need: the result is used on both sides.
		/// </summary>
		protected byte[] GenerateRawEncryptionKey(byte[] Key, int Alg)
		{
			int len;
			switch (Alg)
			{
				case SBConstants.__Global.SB_ALGORITHM_CNT_DES: len = 8; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_3DES: len = 24; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES128: len = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES192: len = 24; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES256: len = 32; break;
				default: len = 16; break;
			}
			byte[] secret = Key ?? new byte[0];
			byte[] result = new byte[len];
			byte[] input = new byte[4 + secret.Length];
			System.Buffer.BlockCopy(secret, 0, input, 4, secret.Length);
			for (int done = 0, counter = 1; done < len; counter++)
			{
				input[0] = (byte)(counter >> 24);
				input[1] = (byte)(counter >> 16);
				input[2] = (byte)(counter >> 8);
				input[3] = (byte)counter;
				byte[] block = System.Security.Cryptography.SHA256.HashData(input);
				int n = Math.Min(block.Length, len - done);
				System.Buffer.BlockCopy(block, 0, result, done, n);
				done += n;
			}
			return result;
		}
	}
}
