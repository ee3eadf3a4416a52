namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>The four big-endian bytes of X (callers pass int values, e.g. SBRndGenerate results).</summary>
		public static byte[] GetBytes32(int X)
		{
			return GetBytes32((uint)X);
		}
	}
}
