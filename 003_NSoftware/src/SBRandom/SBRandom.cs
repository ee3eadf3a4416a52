using System;
using System.Security.Cryptography;
using System.Text;
using SBMath;

namespace SBRandom
{
	/// <summary>
	/// Random numbers of the unit. They come from the platform's cryptographic generator; seed data is hashed into
	/// a private pool that is mixed into every output, so seeding adds entropy and never replaces it.
	/// </summary>
	public class __Global
	{
		public static bool G_UseSystemRandom = true;

		static readonly object FLock = new object();
		static byte[] FPool = new byte[32];

		public static void SBRndSeed(byte[] Data)
		{
			if (Data == null) return;
			lock (FLock)
			{
				byte[] m = new byte[FPool.Length + Data.Length];
				System.Buffer.BlockCopy(FPool, 0, m, 0, FPool.Length);
				System.Buffer.BlockCopy(Data, 0, m, FPool.Length, Data.Length);
				FPool = SHA256.HashData(m);
			}
		}

		public static void SBRndSeed(string Data)
		{
			SBRndSeed(Encoding.UTF8.GetBytes(Data ?? ""));
		}

		public static void SBRndSeedTime()
		{
			SBRndSeed(BitConverter.GetBytes(DateTime.UtcNow.Ticks ^ Environment.TickCount64));
		}

		/// <summary>Fills Count bytes of Buffer from Offset.</summary>
		public static void SBRndGenerate(byte[] Buffer, int Offset, int Count)
		{
			if (Buffer == null || Count <= 0) return;
			RandomNumberGenerator.Fill(new Span<byte>(Buffer, Offset, Count));
			lock (FLock)
			{
				byte[] mask = null;
				for (int i = 0; i < Count; i++)
				{
					if (i % 32 == 0)
					{
						byte[] m = new byte[FPool.Length + 4];
						System.Buffer.BlockCopy(FPool, 0, m, 0, FPool.Length);
						BitConverter.GetBytes(i).CopyTo(m, FPool.Length);
						mask = SHA256.HashData(m);
					}
					Buffer[Offset + i] ^= mask[i % 32];
				}
			}
		}

		/// <summary>Sets Buffer to Count random bytes.</summary>
		public static void SBRndGenerate(ref byte[] Buffer, int Count)
		{
			SBUtils.__Global.SetLength(ref Buffer, Count);
			SBRndGenerate(Buffer, 0, Count);
		}

		/// <summary>A random number from 0 to Max - 1 (any 32-bit value when Max is 0: the KMIP batch IDs and TLS ticket ages ask so).</summary>
		public static uint SBRndGenerate(uint Max)
		{
			byte[] b = new byte[8];
			SBRndGenerate(b, 0, 8);
			ulong v = BitConverter.ToUInt64(b, 0);
			return Max == 0 ? (uint)v : (uint)(v % Max);
		}

		public static int SBRndGenerate(int Max)
		{
			return Max < 0 ? 0 : (int)SBRndGenerate((uint)Max);
		}

		const string RndChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		/// <summary>A random string of Length characters taken from Chars (letters and digits by default).</summary>
		public static string SBRndString(int Length, string Chars)
		{
			if (string.IsNullOrEmpty(Chars)) Chars = RndChars;
			StringBuilder sb = new StringBuilder(Length);
			for (int i = 0; i < Length; i++)
				sb.Append(Chars[SBRndGenerate(Chars.Length)]);
			return sb.ToString();
		}

		public static string SBRndString(int Length)
		{
			return SBRndString(Length, RndChars);
		}

		/// <summary>Sets A to a random non-negative number of Bytes bytes.</summary>
		public static void SBRndGenerateLInt(TLInt A, int Bytes)
		{
			if (Bytes < 1) Bytes = 1;
			byte[] b = new byte[Bytes];
			SBRndGenerate(b, 0, Bytes);
			SBUtils.__Global.PointerToLInt(ref A, b, 0, Bytes);
		}
	}

	public class Unit : __Global
	{
	}

	/// <summary>A random generator object over the unit's generator.</summary>
	public class TElRandom
	{
		public void SeedSystem()
		{
			__Global.SBRndSeedTime();
		}

		public void Seed(byte[] Data, int StartIndex, int Count)
		{
			byte[] d = new byte[Math.Max(0, Count)];
			if (Count > 0) System.Buffer.BlockCopy(Data, StartIndex, d, 0, Count);
			__Global.SBRndSeed(d);
		}

		public void Generate(ref byte[] Buffer, int Count)
		{
			if (Buffer == null || Buffer.Length < Count) SBUtils.__Global.SetLength(ref Buffer, Count);
			__Global.SBRndGenerate(Buffer, 0, Count);
		}
	}
}
