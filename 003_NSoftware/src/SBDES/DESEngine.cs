namespace SBDES
{
	public class Unit : __Global
	{
	}

	/**
	* DES or TDES key
	*/
    internal static class TDESExpandedKey
	{
		/// <summary>
		/// Shared static storage, so every caller reads and writes the same array; it stays null
		/// until assigned.
		/// </summary>
		public static uint[] Data;
	}
}
