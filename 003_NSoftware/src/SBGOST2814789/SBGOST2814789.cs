/*
 * Wraps and unwraps 32-byte content keys with GOST 28147-89, and offers one-shot ECB, CFB and MAC
 * helpers built on TElGOST. Each wrap function checks the input lengths and reports the output
 * sizes it needs when the caller's buffers are too small. It then MACs the plain key and
 * ECB-encrypts it under the key-encryption key. The CryptoPro pair first derives a key from UKM
 * and KEK with KeyDiversifyCryptoPro and uses that key instead. Each unwrap decrypts first,
 * recomputes the MAC over the result and releases the key only if it matches the supplied 4-byte
 * MAC.
 */
using SBCryptoProv;
using SBGOSTCommon;
using SBUtils;

namespace SBGOST2814789
{
	public partial class __Global
	{
		public const int GOSTMode_ECB = 0;

		public const int GOSTMode_OFB = 1;

		public const int GOSTMode_CFB = 2;

		public const int GOSTMode_CBC = 3;

		/// <summary>
		/// Index of the last byte of an 8-byte block.
		/// </summary>
		internal const int c_GOST_BlockSize_1 = 7;

		/// <summary>
		/// Same value that OFB_Block adds to the N4 half of the OFB counter for each block.
		/// </summary>
		internal const int C1 = 16843012;

		/// <summary>
		/// Same value that OFB_Block adds to the N3 half of the OFB counter for each block.
		/// </summary>
		internal const int C2 = 16843009;

		/// <summary>
		/// WCEKSize and CEKMACSize carry the caller's buffer capacities in and the written lengths
		/// out. Wrong input lengths return false with both sizes zeroed. Capacities below 32 and 4
		/// return false with the required sizes filled in, so a caller can ask for the sizes first
		/// and then retry.
		/// </summary>
		public static bool KeyWrap28147(byte[] UKM, byte[] CEK, byte[] KEK, ref byte[] WCEK, ref int WCEKSize, ref byte[] CEK_MAC, ref int CEKMACSize)
		{
			byte[] array = null;
			byte[] array2 = null;
			SBUtils.__Global.SetLength(ref array, 0);
			SBUtils.__Global.SetLength(ref array2, 0);
			int num = (UKM != null) ? UKM.Length : 0;
			int num2 = (CEK != null) ? CEK.Length : 0;
			int num3 = (KEK != null) ? KEK.Length : 0;
			if (num != 8 || num2 != 32 || num3 != 32)
			{
				WCEKSize = 0;
				CEKMACSize = 0;
				return false;
			}
			if (WCEKSize < 32 || CEKMACSize < 4)
			{
				WCEKSize = 32;
				CEKMACSize = 4;
				return false;
			}
			// The MAC is taken over the plain CEK with the UKM as its starting value, and only its
			// first 4 bytes are returned.
			array = gost28147IMIT(UKM, KEK, CEK);
			array2 = EncryptECB(KEK, CEK);
			SBUtils.__Global.SBMove(array, 0, CEK_MAC, 0, 4);
			SBUtils.__Global.SBMove(array2, 0, WCEK, 0, 32);
			WCEKSize = 32;
			CEKMACSize = 4;
			return true;
		}

		/// <summary>
		/// CEKSize is the capacity on entry and the length on exit. A false result with CEKSize 32
		/// means the buffer was too small. A false result with CEKSize 0 means bad input lengths or
		/// a MAC mismatch.
		/// </summary>
		public static bool KeyUnwrap28147(byte[] UKM, byte[] WCEK, byte[] KEK, byte[] CEK_MAC, ref byte[] CEK, ref int CEKSize)
		{
			byte[] array = null;
			byte[] array2 = null;
			SBUtils.__Global.SetLength(ref array, 0);
			SBUtils.__Global.SetLength(ref array2, 0);
			int num = (UKM != null) ? UKM.Length : 0;
			int num2 = (WCEK != null) ? WCEK.Length : 0;
			int num3 = (CEK_MAC != null) ? CEK_MAC.Length : 0;
			if (num != 8 || num2 != 32 || num3 != 4)
			{
				CEKSize = 0;
				return false;
			}
			if (CEKSize < 32)
			{
				CEKSize = 32;
				return false;
			}
			// Decryption must come first because the MAC is computed over the plain key, not the
			// wrapped one.
			array2 = DecryptECB(KEK, WCEK);
			array = gost28147IMIT(UKM, KEK, array2);
			if (!SBUtils.__Global.CompareMem(array, CEK_MAC))
			{
				CEKSize = 0;
				return false;
			}
			SBUtils.__Global.SBMove(array2, 0, CEK, 0, 32);
			CEKSize = 32;
			return true;
		}

		/// <summary>
		/// Same size contract as KeyWrap28147, but both the MAC and the encryption use a 32-byte
		/// key derived from KEK and UKM rather than KEK itself.
		/// </summary>
		public static bool KeyWrapCryptoPro(byte[] UKM, byte[] CEK, byte[] KEK, ref byte[] WCEK, ref int WCEKSize, ref byte[] CEK_MAC, ref int CEKMACSize)
		{
			byte[] array = null;
			byte[] array2 = null;
			byte[] array3 = null;
			SBUtils.__Global.SetLength(ref array, 0);
			SBUtils.__Global.SetLength(ref array2, 0);
			SBUtils.__Global.SetLength(ref array3, 0);
			int num = (UKM != null) ? UKM.Length : 0;
			int num2 = (CEK != null) ? CEK.Length : 0;
			int num3 = (KEK != null) ? KEK.Length : 0;
			if (num != 8 || num2 != 32 || num3 != 32)
			{
				WCEKSize = 0;
				CEKMACSize = 0;
				return false;
			}
			if (WCEKSize < 32 || CEKMACSize < 4)
			{
				WCEKSize = 32;
				CEKMACSize = 4;
				return false;
			}
			SBUtils.__Global.SetLength(ref array, 32);
			int length = 32;
			// A failed derivation is reported like bad input, as false with both sizes zero.
			if (!KeyDiversifyCryptoPro(UKM, KEK, ref array, ref length))
			{
				WCEKSize = 0;
				CEKMACSize = 0;
				return false;
			}
			array2 = gost28147IMIT(UKM, array, CEK);
			array3 = EncryptECB(array, CEK);
			SBUtils.__Global.SBMove(array2, 0, CEK_MAC, 0, 4);
			SBUtils.__Global.SBMove(array3, 0, WCEK, 0, 32);
			WCEKSize = 32;
			CEKMACSize = 4;
			return true;
		}

		public static bool KeyUnwrapCryptoPro(byte[] UKM, byte[] WCEK, byte[] KEK, byte[] CEK_MAC, ref byte[] CEK, ref int CEKSize)
		{
			byte[] array = null;
			byte[] array2 = null;
			byte[] array3 = null;
			SBUtils.__Global.SetLength(ref array, 0);
			SBUtils.__Global.SetLength(ref array2, 0);
			SBUtils.__Global.SetLength(ref array3, 0);
			int num = (UKM != null) ? UKM.Length : 0;
			int num2 = (WCEK != null) ? WCEK.Length : 0;
			int num3 = (CEK_MAC != null) ? CEK_MAC.Length : 0;
			if (num != 8 || num2 != 32 || num3 != 4)
			{
				CEKSize = 0;
				return false;
			}
			if (CEKSize < 32)
			{
				CEKSize = 32;
				return false;
			}
			// Unwrapping must derive the same key from the same UKM and KEK as the wrap did, or
			// the MAC comparison below fails.
			SBUtils.__Global.SetLength(ref array, 32);
			int length = 32;
			if (!KeyDiversifyCryptoPro(UKM, KEK, ref array, ref length))
			{
				CEKSize = 0;
				return false;
			}
			array3 = DecryptECB(array, WCEK);
			array2 = gost28147IMIT(UKM, array, array3);
			if (!SBUtils.__Global.CompareMem(array2, CEK_MAC))
			{
				CEKSize = 0;
				return false;
			}
			SBUtils.__Global.SBMove(array3, 0, CEK, 0, 32);
			CEKSize = 32;
			return true;
		}

		/// <summary>
		/// Computes a MAC of D keyed by K, with IV as the starting register. MAC_Finalize(32, ...)
		/// asks for 32 bits, so the result is 4 bytes. The array allocated just before that call is
		/// replaced by MAC_Finalize's output.
		/// </summary>
		public static byte[] gost28147IMIT(byte[] IV, byte[] K, byte[] D)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			TElGOST elGOST = new TElGOST();
			try
			{
				elGOST.Key = K;
				elGOST.IV = IV;
				elGOST.Reset();
				elGOST.MAC_Block(D, 0, (D != null) ? D.Length : 0);
				SBUtils.__Global.SetLength(ref result, 4);
				elGOST.MAC_Finalize(32, out result);
				return result;
			}
			finally
			{
				object obj2 = elGOST;
				SBUtils.__Global.FreeAndNil(ref obj2);
				elGOST = (TElGOST)obj2;
			}
		}

		/// <summary>
		/// Encrypts D block by block in ECB mode. If the length is not a multiple of 8, nothing is
		/// encrypted and an empty array is returned. A null D counts as zero length.
		/// </summary>
		internal static byte[] EncryptECB(byte[] K, byte[] D)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			int num;
			if (D == null)
			{
				num = 0;
			}
			else
			{
				num = D.Length;
				if ((num & 7) != 0)
				{
					return result;
				}
			}
			TElGOST elGOST = new TElGOST();
			try
			{
				elGOST.Key = K;
				elGOST.Mode = 0;
				if (D == null)
				{
					num = 0;
				}
				else
				{
					num = D.Length;
				}
				SBUtils.__Global.SetLength(ref result, num);
				elGOST.EncryptBuf(D, ref result);
				return result;
			}
			finally
			{
				object obj = elGOST;
				SBUtils.__Global.FreeAndNil(ref obj);
				elGOST = (TElGOST)obj;
			}
		}

		/// <summary>
		/// Reverses EncryptECB and applies the same multiple-of-8 length rule.
		/// </summary>
		internal static byte[] DecryptECB(byte[] K, byte[] E)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			int num;
			if (E == null)
			{
				num = 0;
			}
			else
			{
				num = E.Length;
				if ((num & 7) != 0)
				{
					return result;
				}
			}
			TElGOST elGOST = new TElGOST();
			try
			{
				elGOST.Key = K;
				elGOST.Mode = 0;
				if (E == null)
				{
					num = 0;
				}
				else
				{
					num = E.Length;
				}
				SBUtils.__Global.SetLength(ref result, num);
				elGOST.DecryptBuf(E, ref result);
				return result;
			}
			finally
			{
				object obj = elGOST;
				SBUtils.__Global.FreeAndNil(ref obj);
				elGOST = (TElGOST)obj;
			}
		}

		/// <summary>
		/// Encrypts D in CFB mode starting from IV. Unlike the ECB helpers, it does not reject
		/// lengths that are not a multiple of 8.
		/// </summary>
		internal static byte[] EncryptCFB(byte[] IV, byte[] K, byte[] D)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			TElGOST elGOST = new TElGOST();
			try
			{
				elGOST.Key = K;
				elGOST.IV = IV;
				elGOST.Mode = 2;
				int num;
				if (D == null)
				{
					num = 0;
				}
				else
				{
					num = D.Length;
				}
				SBUtils.__Global.SetLength(ref result, num);
				elGOST.EncryptBuf(D, ref result);
				return result;
			}
			finally
			{
				object obj = elGOST;
				SBUtils.__Global.FreeAndNil(ref obj);
				elGOST = (TElGOST)obj;
			}
		}

		/// <summary>
		/// Reverses EncryptCFB, given the same IV and key.
		/// </summary>
		internal static byte[] DecryptCFB(byte[] IV, byte[] K, byte[] E)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			TElGOST elGOST = new TElGOST();
			try
			{
				elGOST.Key = K;
				elGOST.IV = IV;
				elGOST.Mode = 2;
				int num;
				if (E == null)
				{
					num = 0;
				}
				else
				{
					num = E.Length;
				}
				SBUtils.__Global.SetLength(ref result, num);
				elGOST.DecryptBuf(E, ref result);
				return result;
			}
			finally
			{
				object obj = elGOST;
				SBUtils.__Global.FreeAndNil(ref obj);
				elGOST = (TElGOST)obj;
			}
		}
	}

	public class Unit : __Global
	{
	}

	internal static class TElGOSTMode
	{
		public static int Value;
	}
}
