namespace SBTSPClient
{
	/// <summary>Request formats of the TSP clients' RequestFormat (TElCustomTSPClient builds a plain RFC 3161 request for 1).</summary>
	public static class Unit
	{
		/// <summary>A plain RFC 3161 TimeStampReq, as an HTTP time-stamping authority takes it.</summary>
		public const int tcrfHTTP = 1;
	}
}
