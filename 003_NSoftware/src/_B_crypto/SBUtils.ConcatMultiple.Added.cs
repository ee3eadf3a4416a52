namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>
		/// The two- and three-array forms the callers write (SBECIESCrypto); same result as the
		/// array-of-arrays form.
		/// </summary>
		public static byte[] SBConcatMultipleArrays(byte[] A1, byte[] A2)
		{
			return SBConcatMultipleArrays(new byte[][] { A1, A2 });
		}

		public static byte[] SBConcatMultipleArrays(byte[] A1, byte[] A2, byte[] A3)
		{
			return SBConcatMultipleArrays(new byte[][] { A1, A2, A3 });
		}
	}
}
