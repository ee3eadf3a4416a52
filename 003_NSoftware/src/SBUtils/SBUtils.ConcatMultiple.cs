namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>
		/// The forms with the arrays as separate arguments that callers write (ECIES, the SSH
		/// client); same result as the array-of-arrays form.
		/// </summary>
		public static byte[] SBConcatMultipleArrays(byte[] First, params byte[][] Rest)
		{
			byte[][] all = new byte[(Rest == null ? 0 : Rest.Length) + 1][];
			all[0] = First;
			if (Rest != null)
				System.Array.Copy(Rest, 0, all, 1, Rest.Length);
			return SBConcatMultipleArrays(all);
		}
	}
}
