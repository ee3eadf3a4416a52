/*
 * Implements the RC4 stream cipher. ExpandKey turns a 1 to 32 byte key into a 256-byte
 * permutation, and the static Initialize copies it into a TRC4Context and zeroes the indexes. Each
 * Encrypt or Decrypt call then XORs the input with keystream bytes drawn from that context. All
 * state lives in the context, so consecutive calls continue one keystream and data can be
 * processed in pieces. Encrypt and Decrypt run identical steps, and the static Initialize must run
 * before either.
 */
namespace SBRC4
{
	/// <summary>
	/// Every operation takes it by ref so the updated indexes persist; a copy made by assignment
	/// shares the TK array but keeps its own L and K, so the two fall out of step.
	/// </summary>
	public struct TRC4Context
	{
		public byte L; // Value computed during a call to Encrypt for use the next time Encrypt is called.
		public byte K; // Value computed during a call to Encrypt for use the next time Encrypt is called.
		/// <summary>
		/// It must hold exactly 256 entries, because byte indexes and byte sums address it
		/// directly.
		/// </summary>
		public byte[] TK; // The state table.


		/// <summary>
		/// Loads no key, so the static Initialize is still required before encrypting.
		/// </summary>
		public void Initialize()
		{
			this.L = 0;
			this.K = 0;
			this.TK = new byte[256];
		}


		public void Release()
		{
			SBUtils.__Global.ReleaseArray(ref this.TK);
		}
	}


	public class __Global
	{
		/// <summary>
		/// Starts ExpandedKey as the identity 0..255 and fills TK by repeating the key, so a 5-byte
		/// key gives TK[7] = Key[2]. Each position is then swapped with a j that accumulates table
		/// and key bytes. Throws for a null, empty or over-32-byte key.
		/// </summary>
		internal static void ExpandKey(byte[] Key, out /*IN OUT*/ byte[] ExpandedKey)
		{
			int i = 0, j = 0, KeyLen;
			byte[] TK = new byte[256];

			try
			{
				KeyLen = (Key == null) ? 0 : Key.Length;

				if ((KeyLen <= 0) || (KeyLen > 32))
				{
					throw new SBBaseClasses.EElEncryptionError("Invalid key size");
				}

				ExpandedKey = new byte[256];

				// The loop is unrolled by eight; 256 is a multiple of 8, so 32 passes fill every
				// entry.
				for (i = 0; i <= 255; i += 8)
				{
					ExpandedKey[i + 0] = (byte)(i + 0);
					TK[i + 0] = Key[(i + 0) % KeyLen];

					ExpandedKey[i + 1] = (byte)(i + 1);
					TK[i + 1] = Key[(i + 1) % KeyLen];

					ExpandedKey[i + 2] = (byte)(i + 2);
					TK[i + 2] = Key[(i + 2) % KeyLen];

					ExpandedKey[i + 3] = (byte)(i + 3);
					TK[i + 3] = Key[(i + 3) % KeyLen];

					ExpandedKey[i + 4] = (byte)(i + 4);
					TK[i + 4] = Key[(i + 4) % KeyLen];

					ExpandedKey[i + 5] = (byte)(i + 5);
					TK[i + 5] = Key[(i + 5) % KeyLen];

					ExpandedKey[i + 6] = (byte)(i + 6);
					TK[i + 6] = Key[(i + 6) % KeyLen];

					ExpandedKey[i + 7] = (byte)(i + 7);
					TK[i + 7] = Key[(i + 7) % KeyLen];
				}
			}
			catch
			{
				throw;
			}

			i = 0;
			j = 0;

			do
			{
				// Masking with 0xFF keeps j in 0..255; for example, 200 + 100 + 30 = 330 becomes
				// 74.
				j = (j + ExpandedKey[i + 0] + TK[i + 0]) & 0xFF;
				byte TempByte = ExpandedKey[i + 0];
				ExpandedKey[i + 0] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				j = (j + ExpandedKey[i + 1] + TK[i + 1]) & 0xFF;
				TempByte = ExpandedKey[i + 1];
				ExpandedKey[i + 1] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				j = (j + ExpandedKey[i + 2] + TK[i + 2]) & 0xFF;
				TempByte = ExpandedKey[i + 2];
				ExpandedKey[i + 2] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				j = (j + ExpandedKey[i + 3] + TK[i + 3]) & 0xFF;
				TempByte = ExpandedKey[i + 3];
				ExpandedKey[i + 3] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				j = (j + ExpandedKey[i + 4] + TK[i + 4]) & 0xFF;
				TempByte = ExpandedKey[i + 4];
				ExpandedKey[i + 4] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				j = (j + ExpandedKey[i + 5] + TK[i + 5]) & 0xFF;
				TempByte = ExpandedKey[i + 5];
				ExpandedKey[i + 5] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				j = (j + ExpandedKey[i + 6] + TK[i + 6]) & 0xFF;
				TempByte = ExpandedKey[i + 6];
				ExpandedKey[i + 6] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				j = (j + ExpandedKey[i + 7] + TK[i + 7]) & 0xFF;
				TempByte = ExpandedKey[i + 7];
				ExpandedKey[i + 7] = ExpandedKey[j];
				ExpandedKey[j] = TempByte;

				i += 8;
			}
			while (i <= 255);
		}


		/// <summary>
		/// Initialize resets an RC4 context.
		/// </summary>
		public static void Initialize(ref TRC4Context Context, byte[] Key)
		{
			// An existing table is reused when it already has 256 entries.
			int TKLen = (Context.TK == null) ? 0 : Context.TK.Length;

			if (TKLen != 256)
			{
				Context.TK = new byte[256];
			}

			byte[] ExpandedKey;

			ExpandKey(Key, out ExpandedKey);

			Context.L = 0;
			Context.K = 0;

			SBUtils.__Global.SBMove(ExpandedKey, 0, Context.TK, 0, 256);
		}


		/// <summary>
		/// Encrypt encrypts an array of bytes.
		/// </summary>
		public static bool Encrypt(ref TRC4Context Context, byte[] Buf, ref byte[] OutBuf, uint Size)
		{
			int i;

			byte K = Context.K;
			byte L = Context.L;
			byte TempByte;

			// When OutBuf is null or not exactly Size long, the caller's variable is replaced with
			// a new array.
			if ((OutBuf == null) || (OutBuf.Length != Size))
			{
				OutBuf = new byte[(int)Size];
			}

			// With Size 0, Size - 1 wraps to the largest uint, which casts to int -1, so the loop
			// is skipped.
			for (i = 0; i <= (int)(Size - 1); i++)
			{
				// K, L and TempByte are bytes, so their additions wrap modulo 256 and always index
				// inside TK.
				++K;
				TempByte = Context.TK[K];
				L += TempByte;

				Context.TK[K] = Context.TK[L];
				Context.TK[L] = TempByte;
				TempByte += Context.TK[K];

				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[TempByte]);
			}

			// Writing the indexes back lets the next call continue the same keystream.
			Context.L = L;
			Context.K = K;

			bool Result = true;
			return Result;
		}


		/// <summary>
		/// Encrypt encrypts an array of bytes.
		/// </summary>
		public static bool Encrypt(ref TRC4Context Context, byte[] Buf, uint InSize, ref byte[] OutBuf, ref uint OutSize)
		{
			int i;

			// When OutSize is too small, the method reports the needed size and returns false with
			// the context unchanged, so the call can be retried. OutBuf is never resized here.
			if (OutSize < InSize)
			{
				OutSize = InSize;
				bool Result = false;
				return Result;
			}

			byte K = Context.K;
			byte L = Context.L;
			byte TempByte;

			for (i = 0; i <= (int)(InSize - 1); i++)
			{
				++K;
				TempByte = Context.TK[K];
				L += TempByte;

				Context.TK[K] = Context.TK[L];
				Context.TK[L] = TempByte;
				TempByte += Context.TK[K];

				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[TempByte]);
			}

			Context.L = L;
			Context.K = K;

			OutSize = InSize;

			bool Result2 = true;
			return Result2;
		}


		/// <summary>
		/// Decrypt Decrypts an array of bytes. For this stream cipher, encrypt and decrypt are the same.
		/// </summary>
		public static bool Decrypt(ref TRC4Context Context, byte[] Buf, ref byte[] OutBuf, uint Size)
		{
			int i;

			// The context must sit at the keystream position the encrypting side had for these
			// bytes.
			byte K = Context.K;
			byte L = Context.L;
			byte TempByte;

			if ((OutBuf == null) || (OutBuf.Length != Size))
			{
				OutBuf = new byte[(int)Size];
			}

			for (i = 0; i <= (int)(Size - 1); i++)
			{
				++K;
				TempByte = Context.TK[K];
				L += TempByte;

				Context.TK[K] = Context.TK[L];
				Context.TK[L] = TempByte;
				TempByte += Context.TK[K];

				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[TempByte]);
			}

			Context.L = L;
			Context.K = K;

			bool Result = true;
			return Result;
		}


		/// <summary>
		/// Decrypt Decrypts an array of bytes. For this stream cipher, encrypt and decrypt are the same.
		/// </summary>
		public static bool Decrypt(ref TRC4Context Context, byte[] Buf, uint InSize, ref byte[] OutBuf, ref uint OutSize)
		{
			int i;

			if (OutSize < InSize)
			{
				OutSize = InSize;
				bool Result = false;
				return Result;
			}

			byte K = Context.K;
			byte L = Context.L;
			byte TempByte = 0;

			for (i = 0; i <= (int)(InSize - 1); i++)
			{
				++K;
				TempByte = Context.TK[K];
				L += TempByte;

				Context.TK[K] = Context.TK[L];
				Context.TK[L] = TempByte;
				TempByte += Context.TK[K];

				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[TempByte]);
			}

			Context.L = L;
			Context.K = K;

			OutSize = InSize;

			bool Result2 = true;
			return Result2;
		}


		/// <summary>
		/// Leaves the context unchanged and always returns true.
		/// </summary>
		public static bool NFinalize(ref TRC4Context Context)
		{
			bool Result = true;
			return Result;
		}
	}


	public class Unit : __Global
	{
	}


	/// <summary> Internal unit constants & variabes. For use in other SecureBlackbox units only. </summary>
	static class TRC4Key
	{
		public static byte[] Value = null;

	}


	static class TRC4ExpandedKey
	{
		public static byte[] Value = null;
	}
}
