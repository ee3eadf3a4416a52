namespace SBJSON
{
	public partial class TElJsonArray
	{
		public TElJsonArray()
		{
		}

		/// <summary>A JSON array of the strings of Values, in their order (U2F key transports).</summary>
		public TElJsonArray(SBStringList.TElStringList Values)
		{
			for (int i = 0; Values != null && i < Values.Count; i++)
				Append(Values[i]);
		}
	}
}
