namespace SBRC2
{
	public class Unit : __Global
	{
	}


	/// <summary> Internal unit constants & variabes. For use in other SecureBlackbox units only. </summary>
	static class TRC2Key
	{
		public static byte[] Value = null;
	}


	/// <summary>
	/// Holds 16-bit words, unlike the byte array used for the RC2 key.
	/// </summary>
	static class TRC2ExpandedKey
	{
		public static ushort[] Value = null;
	}
}
