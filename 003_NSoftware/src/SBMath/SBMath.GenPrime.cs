using System.Numerics;

namespace SBMath
{
	public partial class __Global
	{
		/// <summary>
		/// Sets P to a random probable prime of Digits 32-bit digits (top bit set), as the async public-key
		/// thread asks for it; with Strong set, a safe prime (P = 2Q + 1, Q prime). The progress function is
		/// asked between candidates, as LIsPrime does.
		/// </summary>
		public static void LGenPrime(TLInt P, int Digits, bool Strong, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseOnCancel)
		{
			TLInt C = new TLInt();
			while (true)
			{
				if (ProgressFunc != null && !ProgressFunc(Data))
				{
					if (RaiseOnCancel) throw new EElMathException("Operation cancelled");
					return;
				}
				LGenerate(ref C, Digits);
				BigInteger v = (Strong ? Big(C) >> 1 : Big(C)) | BigInteger.One;
				if (Strong)
				{
					Set(ref C, v);
					if (!LIsPrime(C, ProgressFunc, Data, RaiseOnCancel)) continue;
					v = 2 * v + 1;
				}
				Set(ref C, v);
				if (LIsPrime(C, ProgressFunc, Data, RaiseOnCancel))
				{
					Set(ref P, v);
					return;
				}
			}
		}
	}
}
