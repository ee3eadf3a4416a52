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
}
