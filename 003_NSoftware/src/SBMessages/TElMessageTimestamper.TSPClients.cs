namespace SBMessages
{
	public partial class TElMessageTimestamper
	{
		/// <summary>The time-stamp clients (SBTSPClient.TElCustomTSPClient) asked in turn; set up in the constructor.</summary>
		private SBLists.TSBDisposableObjectList FTSPClientList;
	}
}
