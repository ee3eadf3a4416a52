namespace SBJSON
{
	public partial class TElJsonArray
	{
		/// <summary>
		/// Appends a string value (the form SBJWCrypto writes).
		/// </summary>
		public int Append(string Value)
		{
			return Append(new TElJsonValue(Value));
		}

		/// <summary>
		/// The string at Index, or an empty string when there is none.
		/// </summary>
		public string GetStringValue(int Index)
		{
			return GetStringValue(Index, "");
		}
	}
}
