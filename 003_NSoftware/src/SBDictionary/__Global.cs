using System;

namespace SBDictionary
{
	/// <summary>Tables of the dictionary unit.</summary>
	public static class __Global
	{
		/// <summary>72 ascending primes, each at least 1.2 times the one before, for hash table sizes.</summary>
		public static readonly int[] SmallPrimes = MakePrimes(72);

		static int[] MakePrimes(int Count)
		{
			int[] r = new int[Count];
			int p = 3;
			for (int i = 0; i < Count; i++)
			{
				while (!IsPrime(p)) p++;
				r[i] = p;
				p = Math.Max(p + 2, (int)(p * 1.2));
			}
			return r;
		}

		static bool IsPrime(int N)
		{
			if (N < 2) return false;
			if (N % 2 == 0) return N == 2;
			for (int d = 3; (long)d * d <= N; d += 2)
				if (N % d == 0) return false;
			return true;
		}

		public static TElDictionaryEntry[] EmptyDictionaryEntriesArray()
		{
			return new TElDictionaryEntry[0];
		}
	}
}
